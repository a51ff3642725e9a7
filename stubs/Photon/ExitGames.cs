// Stand-in for ExitGames.Client.Photon (Photon's client library: Hashtable, EventData, SendOptions): a Hashtable
// is a Dictionary whose indexer gives null for a missing key; EventData reads Sender and CustomData from its
// Parameters as Photon does; the send options only say whether a message is reliable.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }
    }

    public class EventData
    {
        internal const byte SenderKey = 254;
        internal const byte CustomDataKey = 245;

        public byte Code;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public int Sender
        {
            get
            {
                object value;
                return Parameters.TryGetValue(SenderKey, out value) && value is int actor ? actor : -1;
            }
        }

        public object CustomData
        {
            get
            {
                object value;
                Parameters.TryGetValue(CustomDataKey, out value);
                return value;
            }
        }
    }

    /// <summary>
    /// Only Reliability is kept here; Photon's SendOptions also carries DeliveryMode, Encrypt and
    /// Channel.
    /// </summary>
    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
        public static readonly SendOptions SendUnreliable = new SendOptions { Reliability = false };

        public bool Reliability;
    }
}
