/*
 * Declares COM interop views of Windows connection-sharing objects. The manager enumerates
 * connections as opaque INetConnection objects, which are handed back to it to get either their
 * properties or a sharing configuration. That configuration can enable or disable sharing with a
 * public or private role.
 */
using System;
using System.Runtime.InteropServices;

namespace TelraNor
{
    [ComImport]
    [Guid("C08956B7-1CD3-11D1-B1C5-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetSharingManager
    {
		/// <summary>
		/// For dual interfaces the runtime calls through vtable slots in declaration order, so
		/// members here must not be reordered, inserted or removed.
		/// </summary>
		bool SharingInstalled { get; }
		INetSharingEveryConnectionCollection EnumPublicConnections(tagSHARINGCONNECTIONTYPE Flags);
		INetSharingEveryConnectionCollection EnumPrivateConnections(tagSHARINGCONNECTIONTYPE Flags);
		INetSharingConfiguration INetSharingConfigurationForINetConnection(INetConnection pNetConnection);
		INetSharingEveryConnectionCollection EnumEveryConnection { get; }
		INetConnectionProps NetConnectionProps(INetConnection pNetConnection);
	}

	[ComImport]
	[Guid("C08956BB-1CD3-11D1-B1C5-00805FC1270E")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface INetSharingConfiguration
	{
		bool SharingEnabled { get; }
		tagSHARINGCONNECTIONTYPE SharingConnectionType { get; }
		void DisableSharing();
		void EnableSharing(tagSHARINGCONNECTIONTYPE Type);
	}

	[ComImport]
	[Guid("FAEDCF52-1FC3-11D1-84E2-00C04FB99A55")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface INetConnectionProps
	{
		string Guid { get; }
		string Name { get; }
		string DeviceName { get; }
		NETCON_STATUS Status { get; }
		NETCON_MEDIATYPE MediaType { get; }
		Guid ClassId { get; }
	}

	/// <summary>
	/// No members are declared; it serves as an opaque handle that is passed back into
	/// INetSharingManager methods.
	/// </summary>
	[ComImport]
	[Guid("C08956A1-1CD3-11D1-B1C5-00805FC1270E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface INetConnection
	{
	}

	[ComImport]
	[Guid("C08956B8-1CD3-11D1-B1C5-00805FC1270E")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface INetSharingEveryConnectionCollection
	{
		/// <summary>
		/// -4 is the standard new-enumerator dispatch ID, which lets the runtime expose the COM
		/// enumerator as an IEnumerator so the collection can be walked with foreach. Items arrive
		/// as object and must be cast.
		/// </summary>
		[DispId(-4)]
		System.Collections.IEnumerator GetEnumerator();
	}

	/// <summary>
	/// Values are implicit, start at 0 in declaration order, and must match the native numbering;
	/// reordering changes what COM receives.
	/// </summary>
	public enum NETCON_STATUS
    {
        NCS_DISCONNECTED,
        NCS_CONNECTING,
        NCS_CONNECTED,
        NCS_DISCONNECTING,
        NCS_HARDWARE_NOT_PRESENT,
        NCS_HARDWARE_DISABLED,
        NCS_HARDWARE_MALFUNCTION,
        NCS_MEDIA_DISCONNECTED,
        NCS_AUTHENTICATING,
        NCS_AUTHENTICATION_SUCCEEDED,
        NCS_AUTHENTICATION_FAILED,
        NCS_INVALID_ADDRESS,
        NCS_CREDENTIALS_REQUIRED
    }

    public enum NETCON_MEDIATYPE
    {
        NCM_NONE,
        NCM_DIRECT,
        NCM_ISDN,
        NCM_LAN,
        NCM_PHONE,
        NCM_TUNNEL,
        NCM_PPPOE,
        NCM_BRIDGE,
        NCM_SHAREDACCESSHOST_LAN,
        NCM_SHAREDACCESSHOST_RAS
    }

    public enum tagSHARINGCONNECTIONTYPE
    {
        ICSSHARINGTYPE_PUBLIC,
        ICSSHARINGTYPE_PRIVATE
    }
}
