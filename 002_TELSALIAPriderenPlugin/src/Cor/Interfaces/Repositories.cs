/*
 * Declares one memberless interface per area of the service, each deriving from IRepository. A
 * repository can therefore be typed by its area while carrying no calls of its own. Each interface
 * is implemented by one matching COR class that only stores the context.
 */
using SELTARIX.Library.Cor.Context.Interfaces;

namespace TELSALIA.Prideren.Plugin.Context.Interfaces
{
    // Repositories of the service that the plug-in only refers to (CORContextUOW); none of their members is called.
    public interface IReportsRepository : IRepository
    {
    }
    /// <summary>
    /// Adding a member to any of these interfaces forces its matching COR class in Repositories.cs
    /// to implement it, since each class implements exactly one of them.
    /// </summary>
    public interface IFAQsRepository : IRepository
    {
    }
    public interface IVideosRepository : IRepository
    {
    }
    public interface ICategoriesRepository : IRepository
    {
    }
    public interface IArticleGroupsRepository : IRepository
    {
    }
    public interface ITagsRepository : IRepository
    {
    }
    public interface ITasksRepository : IRepository
    {
    }
    public interface IContainersRepository : IRepository
    {
    }
    public interface IPicturesRepository : IRepository
    {
    }
    public interface ILanguagesRepository : IRepository
    {
    }
    public interface ICountriesRepository : IRepository
    {
    }
    public interface ICalendarsRepository : IRepository
    {
    }
    public interface ISearchRepository : IRepository
    {
    }
    public interface IAccountRepository : IRepository
    {
    }
    public interface ITimelinesRepository : IRepository
    {
    }
    public interface IPlantsRepository : IRepository
    {
    }
    public interface IProductsRepository : IRepository
    {
    }
    public interface IFieldsRepository : IRepository
    {
    }
    public interface IPlantUsagesRepository : IRepository
    {
    }
    public interface IColorsRepository : IRepository
    {
    }
    public interface IGrowersRepository : IRepository
    {
    }
    public interface IBrandsRepository : IRepository
    {
    }
    public interface ICurrenciesRepository : IRepository
    {
    }
    public interface ITaxRatesRepository : IRepository
    {
    }
    public interface ITastesRepository : IRepository
    {
    }
    public interface IStockRepository : IRepository
    {
    }
    public interface IDocumentsRepository : IRepository
    {
    }
    /// <summary>
    /// Named as a storage rather than a repository, but it derives from IRepository and is
    /// implemented the same way, by CORFilesStorage.
    /// </summary>
    public interface IFilesStorage : IRepository
    {
    }
}
