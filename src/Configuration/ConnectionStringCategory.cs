/*
 * Member names serve as connection string names, tried after a type's own full name.
 */
namespace Raldatro.Framework.Configuration
{
    public enum ConnectionStringCategory
    {
        Queue
    }
}
