/*
 * Routes a relay request by its type to the matching HubManager push, returning 1 when a weight or
 * barcode payload was forwarded and 0 otherwise.
 */
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Types;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Socket;

namespace Selroro.Server.Service.Implementation.Connection
{
	//RelayService class processes and forwards requests to appropriate SocketHub
	public class RelayService
	{
		public int Process(RelayRequest req)
		{
			switch (req.type)
			{
				case RelayType.Weight:
					HubManager.PushWeight(req.payload);
					return 1;
				case RelayType.Barcode:
					HubManager.PushBarcode(req.payload);
					return 1;
			}

			return 0;
		}
	}
}
