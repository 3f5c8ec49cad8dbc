/*
 * One grid row: an array of cells indexed by display column, plus a ShouldExport flag. Edits reach
 * the owning ViewLineList, which copies them to the other selected rows. The row also exposes the
 * list's ComboBokItems so that cell templates can bind to them from a row.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZalneRel.CSVerter.Models {
    internal class ViewLine : IEnumerable<ReactiveViewLineItem>, INotifyPropertyChanged {
        private ViewLineList ParentList;
        private ReactiveViewLineItem[] Items;
        public bool IsChangedSelectedItemsStatus {
            get => ParentList.IsChangedSelectedItemsStatus;
        }

        public ViewLine(ViewLineList ParentList, int Length) {
            this.ParentList = ParentList;
            // The slots start as null and are filled by ViewLineList.Import from source values,
            // regex results and defaults.
            Items = new ReactiveViewLineItem[Length];
        }
        #region ライブ変更関数
        public void ChangeSelectedItemsStatus(string value, int Index) {
            ParentList.ChangeSelectedItemsStatus(value, Index);
        }
        #endregion ライブ変更関数

        public ReactiveViewLineItem this[int index] {
            get => Items[index];
            set => Items[index] = value;
        }

        /// <summary>
        /// Forwarded from the parent list so a ComboBox cell can bind "ComboBokItems[i]" from the
        /// row it sits in.
        /// </summary>
        public List<string[]> ComboBokItems {
            get => ParentList.ComboBokItems;
        }

        #region ShoudExportのライブ変更対応プロパティ

        /// <summary>
        /// Rows are exported by default until the user unchecks them.
        /// </summary>
        private bool _shouldExport = true;

        public bool ShouldExport {
            get => _shouldExport;
            set {
                _shouldExport = value;
                OnPropertyChanged("ShouldExport");
                if (!IsChangedSelectedItemsStatus) return;
                // Copies the new check state to all selected rows, unless this set came from that
                // copy.
                ParentList.ChangeSelectedItemsChouldExport(value);
            }
        }
        #endregion ShoudExportのライブ変更対応プロパティ

        #region INotifyPropertyChangedの実装

        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        private void OnPropertyChanged(string name) {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion INotifyPropertyChangedの実装

        #region IEnumerableの実装
        public IEnumerator<ReactiveViewLineItem> GetEnumerator() {
            foreach (var item in Items) { yield return item; };
        }

        IEnumerator IEnumerable.GetEnumerator() {
            foreach (var item in Items) { yield return item; };
        }
        #endregion IEnumerableの実装
    }
}
