/*
 * Row model for the refresh_tokens table that ties a random token string to a user id and a JWT
 * id.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Selroro.Identity.Models
{
    [Alias("refresh_tokens")]
    public class RefreshToken
    {
	    public RefreshToken() { }
        /// <summary>
        /// Token is a new GUID in N format, 32 hex digits with no hyphens. CreatedAt and ExpireAt
        /// come from separate UtcNow reads, set days apart by default 30. IsUsed and IsRevoked
        /// start false.
        /// </summary>
        public RefreshToken(int userId, string jwtId, int days = 30)
        {
            UserId = userId;
            JwtId = jwtId;
            CreatedAt = DateTime.UtcNow;
            ExpireAt = DateTime.UtcNow.AddDays(days);
            Token = Guid.NewGuid().ToString("N");
        }
		[AutoIncrement, PrimaryKey, Alias("refresh_token_id")] 
        public int Id { get; set; }
		[Index] 
        public int UserId { get; set; }
		[Index] 
        public string JwtId { get; set; }
		[Index] 
        public string Token { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime ExpireAt { get; set; }
        public bool IsUsed { get; set; }
        public bool IsRevoked { get; set; }
    }
}
