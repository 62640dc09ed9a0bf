/*
 * Declares an ad network type that adds no members to AdNetwork.
 */
namespace ELBELIA
{
    public class NetworkCrosspromo : AdNetwork
    {
    }
}
