/*
 * Turns a lambda such as () => item.Count into "Count"; a body that is not a member access throws
 * instead.
 */
namespace Build.Common
{
    using System;
    using System.Linq.Expressions;

    public static class HelperForDelegates
    {
        #region Public Methods and Operators

        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return (propertyExpression.Body as MemberExpression).Member.Name;
        }

        #endregion
    }
}
