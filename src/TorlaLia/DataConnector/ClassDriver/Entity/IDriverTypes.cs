/*
 * Column roles and key-reference kinds for class drivers.
 */
namespace TorlaLia.DataConnector.ClassDriver.Entity
{
    public enum IDriverColumnType
    {
        Normal,
        Key,
    }

    public enum IDriverReferType
    {
        MainKey,
        ReferKey,
    }
}
