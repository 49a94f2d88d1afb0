/*
 * Sees through Entity Framework dynamic proxies: a type in the System.Data.Entity.DynamicProxies
 * namespace is replaced by its base type, so a proxied Order reports Order.
 */
using System;

namespace TELSALIA.Clone.Extensions
{
	public static class ObjectExtensions
	{
		public static Type GetTypeNoProxy(this object o)
		{
			return GetNoProxy(o.GetType());					
		}

		public static Type GetNoProxy(this Type type)
		{
			if (type.Namespace == "System.Data.Entity.DynamicProxies")
				return type.BaseType;
			
			return type;			
		}

		public static bool IsProxy(this Type type)
		{
			return (type.Namespace == "System.Data.Entity.DynamicProxies");
		}

		/// <summary>
		/// The same reference or two nulls are equal, one null is not, otherwise a's Equals
		/// decides.
		/// </summary>
		public static bool Equals(object a, object b)
		{
			//--------------------------------
			if (a == b) return true;

			//--------------------------------
			if ((a == null) && (b != null)) return false;

			//--------------------------------
			if ((a != null) && (b == null)) return false;

			//--------------------------------
			return a.Equals(b);

		}
    }
}
