/*
 * Returns the outcome of a login as an eLoginStatus, together with a session id, claim id and
 * cookie string.
 */
using DORRIMEX.CMS.Common.Enumerations;
using System;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class LoginResponseDTO
    {
        public eLoginStatus LoginStatus { get; set; }
        public Guid SessionId { get; set; }
        public string ClaimId { get; set; }
        public string Cookie { get; set; }
    }
}
