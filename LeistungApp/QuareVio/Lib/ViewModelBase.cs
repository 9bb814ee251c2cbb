/*
 * Base view model that notifies bindings of property changes and exposes appearing and
 * disappearing commands, which run virtual hooks that subclasses override. The dialog service is
 * set only by the constructor that takes it. Members marked JsonIgnore are left out when the view
 * model is serialized with Newtonsoft.Json.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QuareVio.Lib
{
    [Preserve(AllMembers = true)]
    public class ViewModelBase : INotifyPropertyChanged
    {
        private readonly IUserDialogs _userDialogs;
        public event PropertyChangedEventHandler PropertyChanged;
        private ICommand _onAppearingCommand;
        private ICommand _onDisappearingCommand;

        [JsonIgnore]
        public IUserDialogs UserDialogs => _userDialogs;

        /// <summary>
        /// The command is built on first read and cached, so every binding gets the same instance.
        /// </summary>
        [JsonIgnore]
        public ICommand OnAppearingCommand =>
            _onAppearingCommand ??
            (_onAppearingCommand = new Command(OnAppearingExecute));

        [JsonIgnore]
        public ICommand OnDisappearingCommand =>
            _onDisappearingCommand ??
            (_onDisappearingCommand = new Command(OnDisappearingExecute));

        public ViewModelBase(IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs;
        }

        public ViewModelBase()
        {
        }

        private bool _isLoading;
        [JsonIgnore]
        public virtual bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                // Calling with no argument selects the object overload, which receives the caller
                // name "IsLoading". Unlike SetProperty, this setter raises the event even when the
                // value is unchanged.
                RaisePropertyChanged();
            }
        }
        

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // The static Equals also handles nulls. When the values are equal, nothing is stored
            // or raised.
            if (Equals(storage, value))
                return false;

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] object propertyName = null)
        {
            // Any non-string name is ignored and raises nothing.
            if (propertyName is string)
            {
                RaisePropertyChanged(propertyName as string);
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Reading the event into a local means an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertiesChanged(params string[] propertyNames)
        {
            var handler = PropertyChanged;

            if (handler != null && propertyNames != null)
                foreach (var property in propertyNames)
                {
                    handler(this, new PropertyChangedEventArgs(property));
                }
        }

        /// <summary>
        /// Empty by default, so overriding is optional.
        /// </summary>
        protected virtual void OnAppearingExecute()
        {
        }

        protected virtual void OnDisappearingExecute()
        {
        }
    }
}
