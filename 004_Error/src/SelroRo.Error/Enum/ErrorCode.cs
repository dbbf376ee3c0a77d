/*
 * The members have no explicit numbers, so ERROR is 0 and is also the default value.
 */
namespace Selroro.Enum
{
    /// <summary>
    /// エラーコード
    /// </summary>
    public enum ErrorCode
    {
        ERROR,
        ERR_SEND_SMS,
        modifyItemIdIsRequired,
        CompanyNotAuthorize
    }
}
