/*
 * Base view model that caches commands by key and can follow each property notification with a
 * command refresh. GetCommand builds a command only on the first request for a key, so each
 * factory delegate runs at most once per key per instance. Notifications go to NotifyPropertyBase
 * first. Then, when refreshing is requested, CanExecute is called on every cached command.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;


namespace Zenvovan.Toolkit.MVC
{
    /// <summary>
    ///     ViewModelの基底クラスを定義します。
    /// </summary>
    public class ViewModelBase : NotifyPropertyBase
    {
        /// <summary>
        ///     辞書化したCommandを取得します。
        /// </summary>
        /// <param name="key">名称</param>
        /// <param name="newMethod">new initilize</param>
        /// <returns>Command</returns>
        protected ICommand GetCommand( string key, Func<ICommand> newMethod )
        {
            if ( !_commands.ContainsKey( key ) )
            {
                // A key already present keeps its first command, even if a different factory is
                // passed later.
                _commands[ key ] = newMethod();
            }

            return _commands[ key ];
        }

        /// <summary>
        ///     プロパティ変更通知
        /// </summary>
        /// <param name="propertyNames">プロパティ名</param>
        protected override void SendPropertyChanged( params string[] propertyNames )
        {
            // The parameterless overload follows IsForceRefreshCommand, which stays false unless a
            // subclass sets it.
            this.SendPropertyChanged( this.IsForceRefreshCommand, propertyNames );
        }

        /// <summary>
        ///     プロパティ変更通知
        /// </summary>
        /// <param name="isRefreshCommand"></param>
        /// <param name="propertyNames">プロパティ名</param>
        protected virtual void SendPropertyChanged( bool isRefreshCommand, params string[] propertyNames )
        {
            // 変更されたプロパティ群
            base.SendPropertyChanged( propertyNames );

            if ( isRefreshCommand )
            {
                // Command のイベントを促す
                this.RefreshCommand();
            }
        }

        /// <summary>
        ///     常にプロパティ変更時にCommandを更新するかどうか取得及び、設定を行います。
        /// </summary>
        protected bool IsForceRefreshCommand
        {
            get; set;
        }

        /// <summary>
        ///     Commandsを更新を促す
        /// </summary>
        protected virtual void RefreshCommand()
        {
            if ( this._commands != null )
            {
                foreach ( ICommand item in this._commands.Values )
                {
                    // Only the calls themselves matter here; each returned value is discarded.
                    item.CanExecute( null );
                }
            }
        }

        /// <summary>
        ///     Command キャッシュ
        /// </summary>
        private System.Collections.Generic.Dictionary<string, ICommand> _commands
                       = new System.Collections.Generic.Dictionary<string, ICommand>();
    }
}
