// Stands in for the PagedList NuGet package (no registry serves it here): only the members 003 calls.
using System.Collections.Generic;
using System.Linq;

namespace PagedList
{
	public interface IPagedList<out T> : IEnumerable<T>
	{
		int TotalItemCount { get; }
	}

	/// <summary>One page (pageNumber counts from 1) of a larger set, with the size of the whole set.</summary>
	public class PagedList<T> : List<T>, IPagedList<T>
	{
		public int TotalItemCount { get; private set; }

		public PagedList(IQueryable<T> superset, int pageNumber, int pageSize)
		{
			TotalItemCount = superset == null ? 0 : superset.Count();
			if (TotalItemCount > 0)
				AddRange(superset.Skip((pageNumber - 1) * pageSize).Take(pageSize));
		}
	}

	public static class PagedListExtensions
	{
		public static IPagedList<T> ToPagedList<T>(this IQueryable<T> superset, int pageNumber, int pageSize)
		{
			return new PagedList<T>(superset, pageNumber, pageSize);
		}
	}
}
