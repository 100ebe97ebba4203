namespace Zenvovan.Toolkit.MVC
{
    /// <summary>
    ///     ダイアログに表示するモデルのベースクラス
    /// </summary>
    public class DialogViewModelBase : ViewModelBase
    {
        #region ユーザー入力

        /// <summary>
        ///     ダイアログ結果 * true : Okで閉じた user, * false : Cancelで終了した user, * null : 画面を閉じた user
        /// </summary>
        private bool? _dialogResult = null;

        /// <summary>
        ///     ダイアログ結果 * true : Okで閉じた user, *
        ///     false : Cancelで終了した user, * null : 画面を閉じた user
        /// </summary>
        public bool? DialogResult
        {
            get
            {
                return this._dialogResult;
            }
            set
            {
                // Notifies only on a real change, so setting the same result again raises no
                // PropertyChanged and a listener closing the dialog is not triggered twice.
                if ( this._dialogResult != value )
                {
                    this._dialogResult = value;

                    this.SendPropertyChanged( "DialogResult" );
                }
            }
        }

        #endregion
    }
}
