/*
 * Wraps an adapter record and turns its hardware address bytes into an uppercase hex string.
 * GetPhysicalAddress copies the first PhysicalAddressLength bytes into a new PhysicalAddress, and
 * its ToString prints them.
 */
using System;
using System.Text;


namespace Sydelia.AutoUpdater
{
	public class PhysicalAddress
	{
		private byte[] _address;

		public PhysicalAddress(byte[] address)
		{
			_address=address;
		}

		public override string ToString()
		{
			StringBuilder rtnValue=new StringBuilder();
			foreach (byte b in _address)
			{
				// Each byte gives two characters, high nibble first. Values 0-9 map to '0'-'9'
				// (+48) and 10-15 to 'A'-'F' (+55), with no separators, so 0x3A gives "3A".
				int i=(b >> 4) & 0xf;
				for (int k = 0; k < 2 ; k++)
				{
					if (i <10)
						rtnValue.Append((char) (i+48));
					else
						rtnValue.Append((char)(i+55));
					i =(b & 0xf);
				}
			}
			return rtnValue.ToString();
		}
	}

	public class NetworkInterface
	{
		/// <summary>The adapter record of iphlpapi's GetAdaptersAddresses: the two fields read here.</summary>
		public struct IP_ADAPTER_ADDRESSES
		{
			public uint PhysicalAddressLength;
			public byte[] PhysicalAddress;
		}
	}

	public class SystemNetworkInterface
	{
		private  NetworkInterface.IP_ADAPTER_ADDRESSES _ipAdapterAddresses;

		public SystemNetworkInterface(NetworkInterface.IP_ADAPTER_ADDRESSES ipAdapterAddresses)
		{
			_ipAdapterAddresses = ipAdapterAddresses;
		}

		public PhysicalAddress GetPhysicalAddress()
		{
			byte[] npBytes = new byte[_ipAdapterAddresses.PhysicalAddressLength];

			// Throws if PhysicalAddress holds fewer bytes than PhysicalAddressLength. A length of
			// zero yields an empty string.
			Array.Copy(_ipAdapterAddresses.PhysicalAddress,npBytes,_ipAdapterAddresses.PhysicalAddressLength);
			return new PhysicalAddress(npBytes);
		}
	}
}
