// Namespaces of the device library that the program names in using lines only.
namespace OpenNETCF.Net
{
}

namespace OpenNETCF.Net.Sockets
{
}

namespace OpenNETCF.Win32
{
}
