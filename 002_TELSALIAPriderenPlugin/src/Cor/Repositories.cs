/*
 * Provides the base class for all service repositories and one empty implementation for each
 * memberless repository interface. CORRepository stores the CORContext passed to its constructor,
 * and subclasses such as CORSignagesRepository build and execute every request through that field.
 * The classes here add nothing but a constructor that forwards the context, so repositories
 * created with the same context all share it.
 */
using TELSALIA.Prideren.Plugin.Context.Interfaces;

namespace SELTARIX.Library.Cor.Context
{
    /// <summary>
    /// A repository of the service, bound to the CORContext it talks through.
    /// </summary>
    public abstract class CORRepository
    {
        /// <summary>
        /// Protected so subclasses reach it directly; it is assigned only in the constructor here,
        /// but it is not readonly, so a subclass could replace it.
        /// </summary>
        protected CORContext context;

        /// <summary>
        /// There is no null check: a null context is accepted and only fails, with a
        /// NullReferenceException, when a subclass first calls through it.
        /// </summary>
        protected CORRepository(CORContext context)
        {
            this.context = context;
        }
    }

    /// <summary>
    /// Each class below pairs the base class with exactly one interface from the using above; it
    /// stores the context and adds no members.
    /// </summary>
    public class CORReportsRepository : CORRepository, IReportsRepository
    {
        public CORReportsRepository(CORContext context) : base(context) { }
    }
    public class CORFAQsRepository : CORRepository, IFAQsRepository
    {
        public CORFAQsRepository(CORContext context) : base(context) { }
    }
    public class CORVideosRepository : CORRepository, IVideosRepository
    {
        public CORVideosRepository(CORContext context) : base(context) { }
    }
    public class CORCategoriesRepository : CORRepository, ICategoriesRepository
    {
        public CORCategoriesRepository(CORContext context) : base(context) { }
    }
    public class CORArticleGroupsRepository : CORRepository, IArticleGroupsRepository
    {
        public CORArticleGroupsRepository(CORContext context) : base(context) { }
    }
    public class CORTagsRepository : CORRepository, ITagsRepository
    {
        public CORTagsRepository(CORContext context) : base(context) { }
    }
    public class CORTasksRepository : CORRepository, ITasksRepository
    {
        public CORTasksRepository(CORContext context) : base(context) { }
    }
    public class CORContainersRepository : CORRepository, IContainersRepository
    {
        public CORContainersRepository(CORContext context) : base(context) { }
    }
    public class CORPicturesRepository : CORRepository, IPicturesRepository
    {
        public CORPicturesRepository(CORContext context) : base(context) { }
    }
    public class CORLanguagesRepository : CORRepository, ILanguagesRepository
    {
        public CORLanguagesRepository(CORContext context) : base(context) { }
    }
    public class CORCountriesRepository : CORRepository, ICountriesRepository
    {
        public CORCountriesRepository(CORContext context) : base(context) { }
    }
    public class CORCalendarsRepository : CORRepository, ICalendarsRepository
    {
        public CORCalendarsRepository(CORContext context) : base(context) { }
    }
    public class CORSearchRepository : CORRepository, ISearchRepository
    {
        public CORSearchRepository(CORContext context) : base(context) { }
    }
    public class CORAccountRepository : CORRepository, IAccountRepository
    {
        public CORAccountRepository(CORContext context) : base(context) { }
    }
    public class CORTimelinesRepository : CORRepository, ITimelinesRepository
    {
        public CORTimelinesRepository(CORContext context) : base(context) { }
    }
    public class CORPlantsRepository : CORRepository, IPlantsRepository
    {
        public CORPlantsRepository(CORContext context) : base(context) { }
    }
    public class CORProductsRepository : CORRepository, IProductsRepository
    {
        public CORProductsRepository(CORContext context) : base(context) { }
    }
    public class CORFieldsRepository : CORRepository, IFieldsRepository
    {
        public CORFieldsRepository(CORContext context) : base(context) { }
    }
    public class CORPlantUsagesRepository : CORRepository, IPlantUsagesRepository
    {
        public CORPlantUsagesRepository(CORContext context) : base(context) { }
    }
    public class CORColorsRepository : CORRepository, IColorsRepository
    {
        public CORColorsRepository(CORContext context) : base(context) { }
    }
    public class CORGrowersRepository : CORRepository, IGrowersRepository
    {
        public CORGrowersRepository(CORContext context) : base(context) { }
    }
    public class CORBrandsRepository : CORRepository, IBrandsRepository
    {
        public CORBrandsRepository(CORContext context) : base(context) { }
    }
    public class CORCurrenciesRepository : CORRepository, ICurrenciesRepository
    {
        public CORCurrenciesRepository(CORContext context) : base(context) { }
    }
    public class CORTaxRatesRepository : CORRepository, ITaxRatesRepository
    {
        public CORTaxRatesRepository(CORContext context) : base(context) { }
    }
    public class CORTastesRepository : CORRepository, ITastesRepository
    {
        public CORTastesRepository(CORContext context) : base(context) { }
    }
    public class CORStockRepository : CORRepository, IStockRepository
    {
        public CORStockRepository(CORContext context) : base(context) { }
    }
    public class CORDocumentsRepository : CORRepository, IDocumentsRepository
    {
        public CORDocumentsRepository(CORContext context) : base(context) { }
    }
    /// <summary>
    /// Follows the same pattern despite the Storage suffix, matching IFilesStorage.
    /// </summary>
    public class CORFilesStorage : CORRepository, IFilesStorage
    {
        public CORFilesStorage(CORContext context) : base(context) { }
    }
}
