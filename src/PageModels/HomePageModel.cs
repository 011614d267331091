namespace PublicHousingApp.PageModels
{
    public partial class HomePageModel : BasePageModel
    {
        /// <summary>
        /// Adds nothing of its own and returns the base class's initialization task for callers to
        /// await.
        /// </summary>
        public override Task Init()
        {
            return base.Init();
        }

    }
}
