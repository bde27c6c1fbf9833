/*
 * A database object for a catalog type: Id is the enum value and Name is fixed.
 */
using PrivaNia.Communication.Model;

namespace PrivaNia
{
    public class AddressableCatalogData : IDatabaseObject
    {
        public AddressableCatalogType catalogType;
        public int Id => (int)catalogType;
        public string Name => "catalog";
    }
}
