// Replacement of the maker's PWResources library: the signed-in user's id, held in memory only.
namespace PWResources.SecureHandling
{
    public static class SecureContainer
    {
        private static string userId;

        public static void SetUserPassword(string id) { userId = id; }
        public static string GetUserPassword() { return userId ?? string.Empty; }
        public static bool HasUserPassword() { return !string.IsNullOrEmpty(userId); }
        public static void ClearPasswords() { userId = null; }
    }
}
