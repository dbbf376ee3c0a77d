using System;

namespace Selroro.Error
{
    /// <summary>
    /// エラーモデル
    /// </summary>
    public class ErrorModel
    {
        /// <summary>
        /// エラーコード
        /// </summary>
        public Selroro.Enum.ErrorCode code { get; set; }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 例外情報
        /// </summary>
        public Exception exception { get; set; }
    }
}
