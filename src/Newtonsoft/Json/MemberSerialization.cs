/*
 * OptOut serializes members unless excluded; OptIn only marked members.
 */
namespace Newtonsoft.Json
{
    public enum MemberSerialization
    {
        OptOut,
        OptIn
    }
}
