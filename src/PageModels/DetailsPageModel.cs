using Microsoft.Extensions.DependencyInjection;
using PublicHousingApp.Shared;
using PublicHousingApp.Services;
using PublicHousingApp.Resx;
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using PublicHousingApp.RestModel;
using PublicHousingApp.Helpers;
using Camera.MAUI;
using Camera.MAUI.ZXingHelper;
using Microsoft.Maui.Media;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Diagnostics;
using System.Linq.Expressions;
using Parameter = PublicHousingApp.Shared.Parameter;
#if ANDROID
using Android.Database;
#endif

namespace PublicHousingApp.PageModels
{
    public partial class DetailsPageModel : BasePageModel
    {



        public ObservableCollection<UnitElement1> UnitElements
        {
            get => _unitElements;
            set
            {
                if (value != _unitElements)
                {
                    _unitElements = value;
                    RaisePropertyChanged(nameof(UnitElements));
                }
            }
        }

        public ObservableCollection<JourCierre> JoursElements
        {
            get => _joursElements;
            set
            {
                if (value != _joursElements)
                {
                    _joursElements = value;
                    RaisePropertyChanged(nameof(JoursElements));
                }
            }
        }

        public ObservableCollection<AptData> AptsElements
        {
            get => _aptsElements;
            set
            {
                if (value != _aptsElements)
                {
                    _aptsElements = value;
                    RaisePropertyChanged(nameof(AptsElements));
                }
            }
        }
        public ObservableCollection<UnitElement2> OuvrancesElements
        {
            get => _ouvrancesElements;
            set
            {
                if (value != _ouvrancesElements)
                {
                    _ouvrancesElements = value;
                    RaisePropertyChanged(nameof(OuvrancesElements));
                }
            }
        }

        public ObservableCollection<PqElement> PQsElements
        {
            get => _pQsElements;
            set
            {
                if (value != _pQsElements)
                {
                    _pQsElements = value;
                    RaisePropertyChanged(nameof(PQsElements));
                }
            }
        }


        public int IdDiplome
        {
            get => _idDiplome;
            set
            {
                if (value != _idDiplome)
                {
                    _idDiplome = value;
                    RaisePropertyChanged(nameof(IdDiplome));
                }
            }
        }
     
    

        bool _etatPQCsv = false;


        private async Task SetEtatPQCsv()
        {
            try
            {
                var etatPQ = await EtatPQService.GetEtatPQByIdDiplome(Item.ID);
                if (etatPQ == null || etatPQ?.DateEtat == null)
                {
                    etatPQ = new EtatPQ
                    {
                        IdDiplome = this.Item.ID,
                        IdUtilisateur = Parameter.CurrentUser.Id,
                        DateEtat = DateTime.Now,

                    };

                    await EtatPQService.Save(etatPQ);
                    _etatPQCsv = false;
                }
                else
                {
                    etatPQ.DateEtat = DateTime.Now;
                    await EtatPQService.ChangeDateEtat(etatPQ);
                    _etatPQCsv = true;

                }
            }
            catch (Exception ex) 
            {
                Debug.Write(ex.StackTrace);
            }
        }

        public PqDataList pqData { get; set; }


    }
}
