/*
 * Implements ICommand by wrapping an execute action and a can-execute predicate that defaults to
 * always true. CanExecute evaluates the predicate, caches the answer and raises CanExecuteChanged
 * only when it differs from the cache, so the event fires from inside a CanExecute call. The
 * generic variant casts the object parameter to T, using default(T) for null.
 */
using System;
using System.Windows.Input;

namespace Zenvovan.Toolkit.MVC {
    public class DelegateCommand : ICommand {
		private Func<object, bool> _canExecute;
		private Action<object> _executeAction;
		/// <summary>
		/// Starts false, so the first CanExecute that returns true raises CanExecuteChanged.
		/// </summary>
		private bool _canExecuteCache;

		public DelegateCommand(Action<object> executeAction) 
			: this(executeAction, _=>true) {}

		public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute) {
			_executeAction = executeAction;
			_canExecute = canExecute;
		}

		public bool CanExecute(object paramater) {
			bool tempCanExecute = _canExecute(paramater);

			if (_canExecuteCache != tempCanExecute) {
				_canExecuteCache = tempCanExecute;
				if (CanExecuteChanged != null) {
					CanExecuteChanged(this, new EventArgs());
				}
			}
			
			return _canExecuteCache;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object paramater) {
			// Runs the action without checking the predicate.
			_executeAction(paramater);
		}
	}

	public class DelegateCommand<T> : ICommand {
		private Func<T, bool> _canExecute;
		private Action<T> _executeAction;
		/// <summary>
		/// Starts false like the non-generic cache, so a first true result raises the event.
		/// </summary>
		private bool _canExecuteCache;

		public DelegateCommand(Action<T> executeAction)
			: this(executeAction, _ => true) {}

		public DelegateCommand(Action<T> executeAction, Func<T, bool> canExecute) {
			_executeAction = executeAction;
			_canExecute = canExecute;
		}

		public bool CanExecute(object paramater) {
			// A null parameter, as a refresh of all commands passes, stands for T's default; a
			// parameter of another type throws on the cast.
			bool tempCanExecute = _canExecute((T)(paramater ?? default(T)));

			if (_canExecuteCache != tempCanExecute) {
				_canExecuteCache = tempCanExecute;
				if (CanExecuteChanged != null) {
					CanExecuteChanged(this, new EventArgs());
				}
			}
			
			return _canExecuteCache;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object paramater) {
			_executeAction((T)(paramater ?? default(T)));
		}
	}
}
