/*
 * Builds a dotted member path from a lambda, so x => x.A.B yields "A.B" by walking from the
 * outermost member inward and then reversing the list. A body that is not a member access, such as
 * a boxing conversion, yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;

namespace SELTARIX.Library
{
	public class Expressions
	{
        public static string GetFullSortName<TModel, TProperty>(Expression<Func<TModel, TProperty>> expression)
        {
            List<string> list = new List<string>();
            for (MemberExpression memberExpression = expression.Body as MemberExpression; memberExpression != null; memberExpression = (memberExpression.Expression as MemberExpression))
            {
                list.Add(memberExpression.Member.Name);
            }
            list.Reverse();

            return string.Join(".", list.ToArray());
        }
	}
}
