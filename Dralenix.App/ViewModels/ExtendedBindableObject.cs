using System;
using System.Linq.Expressions;
using System.Reflection;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// Bindable base of every view model: raises PropertyChanged by name or by a property
    /// expression, so renames stay checked by the compiler.
    /// </summary>
    public abstract class ExtendedBindableObject : BindableObject
    {
        /// <summary>
        /// Raises PropertyChanged for the property the expression names, e.g.
        /// RaisePropertyChanged(() => Items). Public, because pages raise it on their view models.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = GetMemberInfo(property).Name;
            OnPropertyChanged(name);
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        private MemberInfo GetMemberInfo(Expression expression)
        {
            MemberExpression operand;
            LambdaExpression lambdaExpression = (LambdaExpression)expression;
            if (lambdaExpression.Body is UnaryExpression unaryExpression)
            {
                operand = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                operand = (MemberExpression)lambdaExpression.Body;
            }
            return operand.Member;
        }
    }
}
