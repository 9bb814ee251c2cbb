using System;

namespace LeistungApp.Extentions
{
    public static class FluentExtensions
    {
        /// <summary>
        /// Runs the action on the object and returns it, so it can be set up inside an expression.
        /// </summary>
        public static T Invoke<T>(this T self, Action<T> action)
        {
            action(self);
            return self;
        }
    }
}
