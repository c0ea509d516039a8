// Stand-in for GalaSoft.MvvmLight.ViewModelBase (MVVM base class): raises PropertyChanged
// with the name taken from a "() => Property" expression; never in design mode.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GalaSoft.MvvmLight
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// MvvmLight reports true inside a designer.
        /// </summary>
        public bool IsInDesignMode => false;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            var body = propertyExpression.Body is UnaryExpression unary ? unary.Operand : propertyExpression.Body;
            if (!(body is MemberExpression member))
                throw new ArgumentException("Expected a property expression such as () => Name.", nameof(propertyExpression));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(member.Member.Name));
        }
    }
}
