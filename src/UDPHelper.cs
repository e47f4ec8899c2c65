/*
 * Declares an internal class UDPHelper that has no members.
 */
using System.Net.Sockets;

namespace eDummy.Common
{
    class UDPHelper
    {
    }
}
