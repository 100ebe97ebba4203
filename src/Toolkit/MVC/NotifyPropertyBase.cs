/*
 * A base class that raises PropertyChanged for the names passed to SendPropertyChanged. Each name
 * gets its own event, in the order given. A null array gives a single event with a null name,
 * which means every property changed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Zenvovan.Toolkit.MVC
{
    public abstract class NotifyPropertyBase : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;


        protected virtual void SendPropertyChanged(params string[] propertyNames)
        {
            // The delegate is copied first, so an unsubscribe between the null check and the call
            // cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                if (propertyNames == null)
                {
                    handler(this, new PropertyChangedEventArgs(null));
                }
                else
                {
                    foreach (string propName in propertyNames)
                    {
                        handler(this, new PropertyChangedEventArgs(propName));
                    }
                }
            }
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined. It throws
        /// ArgumentException for a name that is not a public property of the runtime type.
        /// </summary>
        [Conditional("DEBUG")]
        private void CheckPropertyName(params string[] propertyNames)
        {
            PropertyInfo[] names = GetType().GetProperties();
            foreach (string propertyName in propertyNames)
            {
                if (!names.Any(p => p.Name == propertyName))
                {
                    throw new ArgumentException(propertyName);
                }
            }
        }

    }
}
