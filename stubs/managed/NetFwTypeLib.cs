// Stands in for NetFwTypeLib (the Windows Firewall COM library). OfflineHost only has
// "using NetFwTypeLib;" lines (formMain.RemoteMachines.cs, formMain.ListAndTransferEvents.cs) and uses none of its members, but a
// namespace must hold a type to exist.
namespace NetFwTypeLib
{
	internal class NamespacePlaceholder
	{
	}
}
