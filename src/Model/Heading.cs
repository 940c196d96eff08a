/*
 * Group of Categories items for a collapsible list: the collection holds the rows, and the extra
 * properties describe the header. Changing Expanded raises change notices for both Expanded and
 * StateIcon through the class's own PropertyChanged event. A bound header can therefore swap
 * between the collapsed and expanded icons.
 */
using BralaVex.Repositories;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace BralaVex.Model
{
    public class Heading : ObservableCollection<Categories>, INotifyPropertyChanged
    {

        CategoryRepository catRepository = new CategoryRepository();
        private bool _expanded;

        public event PropertyChangedEventHandler PropertyChanged;
        public string Title { get; set; }
        public string TitleWithItemCount
        {
            // For example, Title "Food" and CatCount 12 give "Food (12)"; no notice is raised when
            // either value changes.
            get { return string.Format("{0} ({1})", Title, CatCount); }
        }

        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                if (_expanded != value)
                {
                    _expanded = value;
                    OnPropertyChanged("Expanded");
                    OnPropertyChanged("StateIcon");
                }
            }
        }
        public string StateIcon
        {
            get
            {
                if (!Expanded)
                {
                    return "collapsed_blue.png";
                }
                else
                {
                    return "expanded_blue.png";
                }
            }
        }
        public int CatCount { get; set; }

        public Heading(string title, bool expanded = true)
        {
            Title = title;
            // Set through the property, so the default of true raises notices; nothing is
            // subscribed yet at that point.
            Expanded = expanded;
        }


        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
