/*
 * Request body carrying the current password and the new one.
 */
namespace Selroro.Identity.Models
{
    public class ChangePasswordRequest
    {
        public string CurrentPassword { get; set; }
		public string NewPassword { get; set; }
    }
}
