// Stand-in for Prism 5 (Microsoft.Practices.Prism.Mvvm): only the members PelnoDor calls.
// PropertySupport turns "() => Property" into the string "Property".
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Microsoft.Practices.Prism.Mvvm
{
    public static class PropertySupport
    {
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            var member = propertyExpression.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression is not a member access expression.", nameof(propertyExpression));
            }

            var property = member.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("The member access expression does not access a property.", nameof(propertyExpression));
            }

            var getter = property.GetGetMethod(true);
            if (getter != null && getter.IsStatic)
            {
                throw new ArgumentException("The referenced property is a static property.", nameof(propertyExpression));
            }

            return property.Name;
        }
    }
}
