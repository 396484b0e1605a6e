/*
 * Holds role names that double as authorization policy names, and builds policies that require an
 * authenticated user in that role.
 */
using Microsoft.AspNetCore.Authorization;

namespace Api.Utils
{
    public class Policies
    {
        /// <summary>
        /// Controllers pass this constant as the policy name in [Authorize(Policy =
        /// Policies.Admin)].
        /// </summary>
        public const string Admin = "Admin";
        public const string User = "User";

        /// <summary>
        /// RequireRole uses the same constant as the policy name, so a caller needs a role claim
        /// whose value is "Admin".
        /// </summary>
        public static AuthorizationPolicy AdminPolicy()
        {
            return new AuthorizationPolicyBuilder()
                .RequireAuthenticatedUser()
                .RequireRole(Admin)
                .Build();
        }

        /// <summary>
        /// Same as AdminPolicy but for the "User" role.
        /// </summary>
        public static AuthorizationPolicy UserPolicy()
        {
            return new AuthorizationPolicyBuilder()
                .RequireAuthenticatedUser()
                .RequireRole(User)
                .Build();
        }
    }
}
