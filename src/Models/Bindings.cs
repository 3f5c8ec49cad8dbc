/*
 * Supplies the WPF binding helpers: a base class that raises property-change notifications, and
 * plain and typed commands that wrap delegates. Both command types rely on
 * CommandManager.RequerySuggested rather than their own event, so WPF re-checks CanExecute on its
 * own and RaiseCanExecuteChanged only forces an extra re-check.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace ZalneRel.CSVerter.Models {
    public delegate void CloseWinCallback(bool? DialogResult);

    /// <summary>
    /// CloseWin lets a view model close its window by passing a dialog result to whatever callback
    /// the view assigns.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged {
        public CloseWinCallback CloseWin { get; set; }

        /// <summary>
        /// The event starts with an empty delegate, so OnPropertyChanged can invoke it without a
        /// null check even when no one has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a setter can call this with no
        /// argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null) {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
    public class RelayCommand : ICommand {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Subscribers are added to CommandManager.RequerySuggested, so WPF raises this event
        /// whenever it re-evaluates commands, for example after focus or input changes.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public RelayCommand(Action execute)
            : this(execute, null) {
        }

        public RelayCommand(Action execute, Func<bool> canExecute) {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Without a canExecute delegate the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter) {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter) {
            _execute();
        }

        /// <summary>
        /// This re-queries every command through CommandManager, not just this one.
        /// </summary>
        public void RaiseCanExecuteChanged() {
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>
    /// Same as RelayCommand, but the command parameter is cast to T before it is passed to the
    /// delegates.
    /// </summary>
    public class RelayCommand<T> : ICommand {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public event EventHandler CanExecuteChanged {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public RelayCommand(Action<T> execute)
            : this(execute, null) {
        }

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute) {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) {
            // The parameter is cast directly, so a parameter of another type throws
            // InvalidCastException here.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter) {
            _execute((T)parameter);
        }
        public void RaiseCanExecuteChanged() {
            CommandManager.InvalidateRequerySuggested();
        }
    }
    /// <summary>
    /// Each GetCommand returns the command it is called on when that is not null, and otherwise
    /// builds a new one from the given delegates.
    /// </summary>
    public static class RelayCommandExtensions {
        public static RelayCommand GetCommand(this RelayCommand Command,Action Execute) {
            Command = Command ?? new RelayCommand(Execute);
            return Command;
        }

        public static RelayCommand GetCommand(this RelayCommand Command, Action Execute, Func<bool> CanExecute) {
            Command = Command ?? new RelayCommand(Execute, CanExecute);
            return Command;

        }

        public static RelayCommand<T> GetCommand<T>(this RelayCommand<T> Command, Action<T> Execute) {
            Command = Command ?? new RelayCommand<T>(Execute);
            return Command;
        }

        public static RelayCommand<T> GetCommand<T>(this RelayCommand<T> Command, Action<T> Execute, Func<T, bool> CanExecute) {
            Command = Command ?? new RelayCommand<T>(Execute, CanExecute);
            return Command;

        }
    }
}
