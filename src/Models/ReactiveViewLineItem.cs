/*
 * A single grid cell that raises change notifications, so a value edited in one row can be copied
 * to the same column of every other selected row.
 */
using System.ComponentModel;

namespace ZalneRel.CSVerter.Models {
    internal class ReactiveViewLineItem : INotifyPropertyChanged {

        private string _value;
        private ViewLine ParentLine;
        private int Index;
        public ReactiveViewLineItem(string Value, int index, ViewLine parent) {
            _value = Value;
            ParentLine = parent;
            Index = index;
        }

        public string Value {
            get => _value;
            set {
                _value = value;
                OnPropertyChanged("Value");
                // While the list is copying a value to the selected rows this flag is false, so
                // the copies do not trigger another round of copying.
                if (!ParentLine.IsChangedSelectedItemsStatus) return;
                ParentLine.ChangeSelectedItemsStatus(value, Index);
            }
        }
        #region INotifyPropertyChangedの実装
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        private void OnPropertyChanged(string name) {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion INotifyPropertyChangedの実装
    }
}
