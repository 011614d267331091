using PublicHousingApp.PageModels;
using PublicHousingApp.Pages;
using PublicHousingApp.RestModel;
using PublicHousingApp.Services;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace PublicHousingApp.Shared
{
    public partial class PQSummaryViewModel : INotifyPropertyChanged
    {

        private DetailsPage _detailsPage;

        public PQSummaryViewModel(DetailsPage detailsPage)
        {
            _detailsPage = detailsPage;
            // Started without awaiting, so the constructor returns before the totals exist; its
            // errors are handled inside FetchData.
            _ = FetchData(); 
        }

        private DetailsPageModel? _vm => _detailsPage?.BindingContext as DetailsPageModel;

        public async Task FetchData()
        {
            _summaryData = null;

            decimal? total, totalPct, totalitem, totalPctitem, totalQdg, sousTotal, sousTotalPct,
                travauxHorsDispo, telecom, tvaElec, tvaAppliquee, reduction, tvaPresentation, reductionTaux, tvaReduite,
                tva_200412, tva_anterieurTravaux, tva_anterieurAvances, tva_apresTravaux, sousTotalTVAHorsAvances,
                tvaNormale, tabSousTotal1, tabSousTotal2, tabSousTotal3, tabSousTotal4;


            // Pour valeur 16/12/2021
            DateTime valeurDelibImputation = new DateTime(2021, 12, 16);
            // Only the date part of DateDiplome is kept, so a PQ line dated the same day still
            // passes the "<= dateTravaux" checks below. A null Item or DateDiplome makes this
            // throw before the try block, so the zero fallback does not cover it.
            DateTime dateTravaux = new DateTime((int)(_vm?.Item?.DateDiplome!)?.Year, (int)(_vm?.Item?.DateDiplome!)?.Month, (int)(_vm?.Item?.DateDiplome!)?.Day);

            try
            {
                // A missing page model or IdDiplome of 0 means no quote is loaded, so every total
                // is shown as zero.
                if (_vm is not null && _vm.IdDiplome != 0)
                {
                    // Uses the PQ lines already held by the page model when present and asks
                    // PQService only when that list is null.
                    var pqList = _vm.pqData.PQs ?? await PQService.GetPqbyidDiplome(_vm.IdDiplome, false);
                    var idLigPqList = pqList.Select(x => x.Id_LigPQ).ToList();
                    var ligPqList = await LigPQService.GetLigPqsByidLigPq(idLigPqList);

                    // ToDictionary throws on a repeated Id_LigPQ; the catch then sets every total
                    // to zero.
                    var ligpqListDico = ligPqList.ToDictionary(t => t.Id_LigPQ, t => t);

                    total = await SumTotalHT(pqList) ?? 0m;
                    CurrentText["Montant global proposé HT"] = $"{total}";

                    totalPct = await SumTotalPercentage(ligpqListDico, pqList) ?? 0m;

                    totalitem = 100;
                    if (ligPqList is null || ligPqList.Count == 0)
                        totalPctitem = 0.00m;
                    else
                        totalPctitem = 100;

                    // This is the same sum as total, so sousTotal below always comes out as zero.
                    totalQdg = await SumTotalHT(pqList) ?? 0m;

                    sousTotal = total - totalQdg;
                    CurrentText["Sous Total HT"] = $"{sousTotal}";

                    // Calcul Sous Total HT % 
                    sousTotalPct = totalPct;

                    travauxHorsDispo = 0.00m;
                    travauxHorsDispo = travauxHorsDispo ?? 0.00m;

                    // Colonne 1 : Sous total ligne 2 ttx HT %

                    telecom = 0.00m;
                    tvaElec = 0.00m;
                    tvaAppliquee = 0.00m;
                    tvaPresentation = 0.00m;
                    tvaReduite = 0.00m;
                    reduction = 0.00m;

                    // TVA is matched as exact text, so "5.5%", "10%" and "20%" must be written
                    // exactly as here; a line with any other spelling falls into none of these
                    // buckets.
                    tva_200412 = (pqList?.Count > 0) ? await SumTotalHT(pqList.Where(x => x.TVA == "5.5%").ToList()) : 0.00m;
                    tva_anterieurTravaux = (pqList?.Count > 0)
                        ? await SumTotalHT(pqList.Where(x => x.TVA == "10%" && x.AvancementTravaux == false && x.DatePeriodeTravaux <= dateTravaux).ToList())
                        : 0.00m;
                    tva_anterieurAvances = (pqList?.Count > 0)
                        ? await SumTotalHT(pqList.Where(x => x.TVA == "10%" && x.Avances == true && x.DatePeriodeTravaux <= dateTravaux).ToList())
                        : 0.00m;
                    tva_apresTravaux = (pqList?.Count > 0)
                        ? await SumTotalHT(pqList.Where(x => x.TVA == "20%").ToList())
                        : 0.00m;

                    sousTotalTVAHorsAvances = (pqList?.Count > 0) ? await SumTotalHT(pqList.Where(x => x.Avances == false).ToList()) : 0.00m;


                    tabSousTotal1 = (tvaElec ?? 0.00m) + (tvaAppliquee ?? 0.00m) + (tvaReduite ?? 0.00m);
                    tabSousTotal2 = (telecom ?? 0.00m) + (reduction ?? 0.00m);
                    tabSousTotal3 = tabSousTotal1 + tabSousTotal2;
                    // Normal-rate base is the non-advance HT minus the 5.5% share. Example: 1000
                    // non-advance with 200 at 5.5% gives 800.
                    tvaNormale = sousTotalTVAHorsAvances - tva_200412; 
                    // Overwrites the earlier value with the rebuilt sum; with the extra terms at
                    // zero it equals the value it replaces.
                    sousTotalTVAHorsAvances = tvaNormale + travauxHorsDispo + tvaPresentation + tva_200412;

                    // With no PQ lines every summary total is zero, whatever the values worked out
                    // above.
                    if (pqList is null || pqList.Count == 0)
                    {
                        tabSousTotal4 = 0.00m;
                        travauxHorsDispo = 0.00m;
                        tva_200412 = 0.00m;
                    }
                    else
                    {
                        tabSousTotal4 = tabSousTotal3 + travauxHorsDispo + tva_200412;
                    }
                }
                else
                {
                    total = totalPct = totalitem = totalPctitem = totalQdg = sousTotal = sousTotalPct =
                    travauxHorsDispo = telecom = tvaElec = tvaAppliquee = tvaReduite = reduction =
                    tvaPresentation = tva_200412 = tva_anterieurTravaux = tva_anterieurAvances = tva_apresTravaux =
                    sousTotalTVAHorsAvances = tabSousTotal1 = tabSousTotal2 = tabSousTotal3 = tabSousTotal4 = 0.00m;
                }
            }
            catch (Exception ex)
            {
                total = totalPct = totalitem = totalPctitem = totalQdg = sousTotal = sousTotalPct =
                 travauxHorsDispo = telecom = tvaElec = tvaAppliquee = tvaReduite = reduction =
                 tvaPresentation = tva_200412 = tva_anterieurTravaux = tva_anterieurAvances = tva_apresTravaux =
                 sousTotalTVAHorsAvances = tabSousTotal1 = tabSousTotal2 = tabSousTotal3 = tabSousTotal4 = 0.00m;
                CurrentText["Montant global proposé HT"] = $"{total}";
                Debug.WriteLine($"Data fetching error: {ex.Message}");
            }

            // Raised once at the end so the bound text refreshes after all entries are set.
            OnPropertyChanged(nameof(CurrentText));

        }

        /// <summary>
        /// Example: sousTotal 1000 at TauxSubvention 30 gives 300.
        /// </summary>
        private decimal? reductionTaux => (sousTotal * TauxSubvention) / 100;
    }
}
