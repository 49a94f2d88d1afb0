/*
 * Wraps a CORContext built from a user session and token and presents it as a unit of work.
 * Language, login, timeout and file URL members pass straight through to that context. Each
 * repository property builds a fresh repository over the same context on every read. The Session
 * setter keeps this wrapper's session and the context's session in step. Repository<T> finds an
 * implementing class by reflection and builds it over the context.
 */
using TELSALIA.Prideren.Plugin.Interfaces;
using System;
using System.Linq;
using SELTARIX.Library.Cor.Context;
using SELTARIX.Library.Cor.Context.Interfaces;

namespace TELSALIA.Prideren.Plugin
{
    public class CORContextUOW : IPriderenUOW, IDisposable
    {
        /// <summary>
        /// Backing field for Session. The context holds its own session, which only the Session
        /// setter updates, so writing this field directly lets the two drift apart.
        /// </summary>
        protected IUserSession session;
        /// <summary>
        /// Every member below reads this property on each call, so a null value makes them throw
        /// NullReferenceException. Assigning a different context through the public setter does not
        /// re-apply Session to it.
        /// </summary>
        public CORContext CORContext { get; set; }
        public string LoginUrl(bool force, string vendorName, string provider)
        {
            return CORContext.LoginUrl(force, vendorName, provider);
        }
        public string FallbackLanguage(string iso)
        {
            return CORContext.FallbackLanguage(iso);
        }
        public string UnFallbackLanguage(string iso)
        {
            return CORContext.UnFallbackLanguage(iso);
        }
        public string MakeLanguageSpecific(string iso, string value)
        {
            return CORContext.MakeLanguageSpecific(iso, value);
        }
        /// <summary>
        /// Nothing is stored here; both reads and writes go to the current context.
        /// </summary>
        public int TimeOut
        {
            get => CORContext.TimeOut;
            set => CORContext.TimeOut = value;
        }
        /// <summary>
        /// No repository is cached: two reads of Reports give two distinct objects that share one
        /// CORContext. The same holds for every repository property below, so callers that need one
        /// instance across calls should keep the reference they got.
        /// </summary>
        public Context.Interfaces.IReportsRepository Reports
        {
            get {
                return new CORReportsRepository(CORContext);
            }
        }
        public Context.Interfaces.IFAQsRepository FAQs
        {
            get
            {
                return new CORFAQsRepository(CORContext);
            }
        }
        public Context.Interfaces.IVideosRepository Videos
        {
            get
            {
                return new CORVideosRepository(CORContext);
            }
        }
        public Context.Interfaces.IPlantPicturesRepository PlantPictures
        {
            get
            {
                return new CORPlantPicturesRepository(CORContext);
            }
        }
        public Context.Interfaces.ICategoriesRepository Categories
        {
            get
            {
                return new CORCategoriesRepository(CORContext);
            }
        }
        public Context.Interfaces.IArticleGroupsRepository ArticleGroups
        {
            get
            {
                return new CORArticleGroupsRepository(CORContext);
            }
        }
        public Context.Interfaces.ITagsRepository Tags
        {
            get
            {
                return new CORTagsRepository(CORContext);
            }
        }
        public Context.Interfaces.ITasksRepository Tasks
        {
            get
            {
                return new CORTasksRepository(CORContext);
            }
        }
        public Context.Interfaces.IContainersRepository Containers
        {
            get
            {
                return new CORContainersRepository(CORContext);
            }
        }
        public Context.Interfaces.IPicturesRepository Pictures
        {
            get
            {
                return new CORPicturesRepository(CORContext);
            }
        }
        public Context.Interfaces.ILanguagesRepository Languages
        {
            get
            {
                return new CORLanguagesRepository(CORContext);
            }
        }
        public Context.Interfaces.ICountriesRepository Countries
        {
            get
            {
                return new CORCountriesRepository(CORContext);
            }
        }
        public Context.Interfaces.ICalendarsRepository Calendars
        {
            get
            {
                return new CORCalendarsRepository(CORContext);
            }
        }
        public Context.Interfaces.ISearchRepository Search
        {
            get
            {
                return new CORSearchRepository(CORContext);
            }
        }
        public Context.Interfaces.ISignagesRepository Signages
        {
            get
            {
                return new CORSignagesRepository(CORContext);
            }
        }
        public Context.Interfaces.IAccountRepository Account
        {
            get
            {
                return new CORAccountRepository(CORContext);
            }
        }
        public Context.Interfaces.ITimelinesRepository Timelines
        {
            get
            {
                return new CORTimelinesRepository(CORContext);
            }
        }
        public Context.Interfaces.IPlantsRepository Plants
        {
            get
            {
                return new CORPlantsRepository(CORContext);
            }
        }
        public Context.Interfaces.IProductsRepository Products
        {
            get
            {
                return new CORProductsRepository(CORContext);
            }
        }
        public Context.Interfaces.IFieldsRepository Fields
        {
            get
            {
                return new CORFieldsRepository(CORContext);
            }
        }
        public Context.Interfaces.IPlantUsagesRepository PlantUsages
        {
            get
            {
                return new CORPlantUsagesRepository(CORContext);
            }
        }
        public Context.Interfaces.IColorsRepository Colors
        {
            get
            {
                return new CORColorsRepository(CORContext);
            }
        }
        public Context.Interfaces.IGrowersRepository Growers
        {
            get
            {
                return new CORGrowersRepository(CORContext);
            }
        }
        public Context.Interfaces.IBrandsRepository Brands
        {
            get
            {
                return new CORBrandsRepository(CORContext);
            }
        }
        public Context.Interfaces.ICurrenciesRepository Currencies
        {
            get
            {
                return new CORCurrenciesRepository(CORContext);
            }
        }
        public Context.Interfaces.ITaxRatesRepository TaxRates
        {
            get
            {
                return new CORTaxRatesRepository(CORContext);
            }
        }
        public Context.Interfaces.ITastesRepository Tastes
        {
            get
            {
                return new CORTastesRepository(CORContext);
            }
        }
        public Context.Interfaces.IStockRepository Stock
        {
            get
            {
                return new CORStockRepository(CORContext);
            }
        }
        public Context.Interfaces.IDocumentsRepository Documents
        {
            get
            {
                return new CORDocumentsRepository(CORContext);
            }
        }
        public Context.Interfaces.IFilesStorage FilesStorage
        {
            get
            {
                // FilesStorage follows the same rule and builds a new storage object over the
                // context on each read.
                return new CORFilesStorage(CORContext);
            }
        }
        /// <summary>
        /// Setting Session also sets the session held inside CORContext, on which the repositories are built.
        /// </summary>
        public Plugin.Interfaces.IUserSession Session { get => session; set { session = value; CORContext.Session = value; } }

        /// <summary>
        /// Neither session nor token is checked here; both are handed unchanged to the CORContext
        /// constructor.
        /// </summary>
        public CORContextUOW(Interfaces.IUserSession session, string token)
        {
            CreateCORContext(session, token);
        }
        /// <summary>
        /// The context is built from this session and token under the fixed name "Prideren", and
        /// Session is then set to the same session so both start aligned.
        /// </summary>
        private void CreateCORContext(Interfaces.IUserSession session, string token)
        {
            CORContext = new CORContext(session, token, "Prideren");
        
            // This assignment must come after the context is created, because the Session setter
            // writes CORContext.Session. If the two steps were swapped, CORContext would still be
            // null and the setter would throw.
            this.Session= session;
        }

        /// <summary>
        /// When stretchMode is left out, ProportionalExact is forwarded. An explicit null is
        /// forwarded as null and does not fall back to that default.
        /// </summary>
        public string Files(long fileId, int width, int height, StretchMode? stretchMode= StretchMode.ProportionalExact)
        {
            return CORContext.Files(fileId, width, height, stretchMode);
        }

        public string Files(long fileId)
        {
            return CORContext.Files(fileId);
        }

        public T Repository<T>() where T : IRepository
        {
            // Only the public exported types of the assembly that declares T are searched.
            // Non-generic, non-interface types that list T among their interfaces are kept. An
            // implementation that lives in another assembly is never found.
            var repositories = typeof(T).Assembly.GetExportedTypes()
                .Where(t => t.GetInterfaces().Contains(typeof(T)) && !t.IsGenericType && !t.IsInterface)
                .OrderBy(t => t.Name).ToList();
            // Two failures each raise a plain Exception carrying T's name. No match gives "not
            // found", and two or more matches give "not unique", so adding a second implementer of
            // T in that assembly breaks this lookup.
            if (repositories.Count == 0)
                throw new Exception("Repository not found: " + typeof(T).Name);
            if (repositories.Count > 1)
                throw new Exception("Repository not unique: " + typeof(T).Name);
            // The single match is built with CORContext as its only constructor argument. It
            // therefore needs a public constructor taking one parameter that accepts a CORContext;
            // otherwise Activator throws MissingMethodException.
            return (T)Activator.CreateInstance(repositories.First(), CORContext);
        }


        #region Implementazione IDisposable per disporre la UOW
        /// <summary>
        /// Follows the standard dispose pattern: the virtual overload does the work and
        /// finalization is suppressed afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The body is empty, so disposing this object releases nothing, not even CORContext. A
        /// derived class that owns resources must override this and free them when disposing is
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion
    }
}
