/*
 * Returns the name of the member that the body of a lambda such as () => Foo accesses, here "Foo".
 */
using System;
using System.Linq.Expressions;

namespace Analyzer.Common.Helpers
{
    public static class HelperForDelegates
    {

        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return (propertyExpression.Body as MemberExpression).Member.Name;
        }
    }
}
