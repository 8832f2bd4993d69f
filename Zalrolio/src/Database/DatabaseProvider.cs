/*
 * Names the database engines; a member's name becomes the migrator's provider string.
 */
namespace Zalrolio.Database {
    public enum DatabaseProvider {
        SqlServer
    }
}
