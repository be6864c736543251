// Stand-in for Prism 5 (Microsoft.Practices.Prism.*), which is not served here: only the members that the
// Printing module and its example host call.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public bool IsActive { get; set; }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _executeMethod((T)parameter);
    }
}

namespace Microsoft.Practices.Prism.Regions
{
    public class Region
    {
        public Region(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>The host adds a view here to make it active in the region.</summary>
        public IList<object> ActiveViews { get; } = new List<object>();
    }

    public class RegionManager
    {
        public IList<Region> Regions { get; } = new List<Region>();
    }
}

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}
