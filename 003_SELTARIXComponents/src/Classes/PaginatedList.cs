/*
 * Holds one page of items together with the paging state a caller needs for navigation. Each
 * constructor sets a zero-based PageIndex (null means 0), PageSize and TotalCount, then derives
 * TotalPages by rounding TotalCount / PageSize up. Any index at or past the last page is reset to
 * 0 before the list is filled. In-memory sources are sliced with Skip and Take, while IQueryable
 * sources are paged through PagedList's ToPagedList. HasPreviousPage and HasNextPage read only
 * PageIndex and TotalPages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PagedList;

namespace SELTARIX.Components.Classes
{
    /// <summary>
    /// Because the class is a List&lt;T&gt;, the instance itself holds the current page's items,
    /// with the paging properties alongside them.
    /// </summary>
    public class PaginatedList<T> : List<T>, IPaginatedList where T : class
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
        public int TotalPages { get; set; }
        public string Search { get; set; }

        public PaginatedList(IList<T> source, int? pageIndex, int pageSize, string search = null, bool skip = true)
        {
            PageIndex = pageIndex ?? 0;
            PageSize = pageSize;
            Search = search;
            TotalCount = source.Count();
            // Rounds up so a partial last page still counts: 23 items at size 10 gives 2.3, so 3
            // pages.
            TotalPages = (int)Math.Ceiling(TotalCount / (double)PageSize);

            // With an empty source TotalPages is 0, so any index resets to 0 and the list stays
            // empty.
            if (PageIndex >= TotalPages)
            {
                PageIndex = 0;
            }

            // Index 2 at size 10 skips 20 items and takes up to 10. With skip false, the first
            // PageSize items are taken whatever PageIndex says.
            this.AddRange(skip ? source.Skip(PageIndex * PageSize).Take(PageSize) : source.Take(PageSize));
        }

        public PaginatedList(IList<T> source, int? pageIndex, int pageSize, int totalCount, string search = null, bool skip = true)
        {
            PageIndex = pageIndex ?? 0;
            PageSize = pageSize;
            Search = search;
            // The total comes from the caller rather than from source, so TotalPages can reflect
            // more rows than source holds.
            TotalCount = totalCount;
            TotalPages = (int)Math.Ceiling(TotalCount / (double)PageSize);

            if (PageIndex >= TotalPages)
            {
                PageIndex = 0;
            }

            this.AddRange(skip ? source.Skip(PageIndex * PageSize).Take(PageSize) : source.Take(PageSize));
        }

        /// <summary>
        /// Builds paging state only: no items are added and Search stays null.
        /// </summary>
        public PaginatedList(int? pageIndex, int pageSize, int totalCount)
        {
            PageIndex = pageIndex ?? 0;
            PageSize = pageSize;
            TotalCount = totalCount;
            TotalPages = (int)Math.Ceiling(TotalCount / (double)PageSize);

            if (PageIndex >= TotalPages)
            {
                PageIndex = 0;
            }
        }


        public PaginatedList(IQueryable<T> source, int? pageIndex, int pageSize, string search = null)
        {
            // PagedList takes a one-based page number, so the zero-based index is shifted by one;
            // a null index falls back to page 1. An index past the last page fetches the first
            // page again once PageIndex is clamped.
            var pagedList = source.ToPagedList(pageIndex + 1 ?? 1, pageSize);

            PageIndex = pageIndex ?? 0;
            PageSize = pageSize;
            Search = search;
            // TotalItemCount comes from the PagedList query rather than from a separate count
            // here.
            TotalCount = pagedList.TotalItemCount;
            TotalPages = (int)Math.Ceiling(TotalCount / (double)PageSize);

            if (PageIndex >= TotalPages)
            {
                PageIndex = 0;
                // Re-queries page 1 so the items match the reset index.
                pagedList = source.ToPagedList(1, pageSize);
            }

            this.AddRange(pagedList);
        }

        public PaginatedList(IEnumerable<T> source, int? pageIndex, int pageSize, string search = null)
        {
            PageIndex = pageIndex ?? 0;
            PageSize = pageSize;
            Search = search;
            // Count() walks the sequence once and Skip/Take walks it again, so source is
            // enumerated twice.
            TotalCount = source.Count();
            TotalPages = (int)Math.Ceiling(TotalCount / (double)PageSize);

            if (PageIndex >= TotalPages)
            {
                PageIndex = 0;
            }

            this.AddRange(source.Skip(PageIndex * PageSize).Take(PageSize));
        }

        public PaginatedList(ICollection<T> source, int? pageIndex, int pageSize, string search = null)
        {
            PageIndex = pageIndex ?? 0;
            PageSize = pageSize;
            Search = search;
            TotalCount = source.Count();
            TotalPages = (int)Math.Ceiling(TotalCount / (double)PageSize);

            if (PageIndex >= TotalPages)
            {
                PageIndex = 0;
            }

            this.AddRange(source.Skip(PageIndex * PageSize).Take(PageSize));
        }

        public bool HasPreviousPage
        {
            get
            {
                return (PageIndex > 0);
            }
        }

        public bool HasNextPage
        {
            get
            {
                // PageIndex is zero-based, so at index 2 of 3 pages this gives 3 < 3, which is
                // false.
                return (PageIndex + 1 < TotalPages);
            }
        }
    }
}
