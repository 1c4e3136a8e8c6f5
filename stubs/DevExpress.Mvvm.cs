// Stand-in for DevExpress.Mvvm (not served here): ViewModelSource runs the constructor, no proxy.
using System;
using System.Linq.Expressions;

namespace DevExpress.Mvvm.POCO
{
    public static class ViewModelSource
    {
        public static T Create<T>(Expression<Func<T>> constructorExpression) => constructorExpression.Compile()();
    }
}
