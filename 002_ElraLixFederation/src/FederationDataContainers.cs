/*
 * Defines serializable records for federation data (datacenter status, hosts, tokens, lobby
 * controllers, users and profiles), plus dictionary-backed wrappers for rooms and the players in
 * them. RoomInfo and RoomPlayerInfo keep the dictionary they receive and read each property by key
 * only when it is accessed, casting to the expected type. A missing or wrongly typed entry
 * therefore shows up on a later read, not at construction. RoomInfo builds its member and owner
 * wrappers in its constructor from nested dictionaries. VariableSizeInfo lets a caller name extra
 * keys to collect into a separate dictionary, and Utils uses reflection to copy an object's own
 * public fields into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;      // to get fields / properties/ method of an unknown class

namespace ElraLix.Federation {
	[Serializable]
	public class DataCenterDetails {

		public const string STATUS_NONE = "none";
		public const string STATUS_REQUIRED = "required";
		public const string STATUS_MAINTENANCE = "maintenance";
	
		public string etsv2  = "" ;
		/// <summary>
		/// Starts as STATUS_NONE, so a record whose status was never set reads as having no status
		/// rather than an empty string.
		/// </summary>
		public string status  = STATUS_NONE ;
		public string pandora  = "" ;
		public string game_portal  = "" ;
		
		public override string ToString ()
		{
			return "status : " + status + " etsv2 : " + etsv2 + " pandora : " + pandora + " game_portal : " + game_portal ;
		}
	}
		
	[Serializable]
	public class HostInfo{
		 public  string hostname  ;
		 public	 int port  ;
		public override string ToString ()
		{
			return "hostname : " + hostname + " port : " + port  ;
		}
	}
	
	[Serializable]
	public class JanusToken {
		public string access_token  ;
		public string token_type  ;
		public string refresh_token  ;
		public string scope  ;
		public override string ToString ()
		{
			return "access_token : " + access_token + " token_type : " + token_type + "refresh_token : " + refresh_token + " scope : " + scope ;
		}
	}

	[Serializable]
	public class DeprecatedLobbyControllerInfo{
		public string room_id  ;
		public int lobby_tcp_port  ;
		public string lobby_host  ;
	}
	
	[Serializable]
	public class UserInfo{
		public string credential  ;
		public string fed_id  ;
		public string client_id  ;
		public string name  ;
	}
	
	[Serializable]
	public class LobbyControllerInfo{
		public string controller_private_host  ;
		public string controller_host  ;
		public int controller_tcp_port  ;
		public int controller_port  ;
		public int controller_http_port  ;
		public int controller_https_port  ;
		public int available_slots  ;
		public int capacity  ;
		public  UserInfo       owner  ;
		public int member_count  ;
		public  UserInfo []    members  ;
		public string id  ;
		public string lobby_host  ;
		public int lobby_port  ;
		public int lobby_http_port  ;
		public int lobby_tcp_port  ;
		public string client_id  ;
		public string creator_datacenter  ;
		public string pid  ;
		public string launch_date  ;
		public bool automatched  ;
		public bool full  ;
		public string server_type  ;
		public bool game_started  ;
		public bool automatch_launching  ;
		public string automatcher  ;
		public string name  ;
		public string created  ;
		public int pport  ;
	}
	
	/// <summary>
	/// Wraps a room dictionary without copying it, so each getter reflects the dictionary's current
	/// contents.
	/// </summary>
	public class RoomInfo : VariableSizeInfo	{
		private const string lobby_tcp_port  = "lobby_tcp_port"  ;
		private const string lobby_port  = "lobby_port"  ;
		private const string lobby_http_port  = "lobby_http_port"  ;
		private const string creator_datacenter  = "creator_datacenter"  ;
		private const string pid  = "pid"  ;
		private const string available_slots  = "available_slots"  ;
		private const string id  = "id"  ;
		private const string capacity  = "capacity"  ;
		private const string member_count  = "member_count"  ;
		private const string full  = "full"  ;
		private const string server_type  = "server_type"  ;
		private const string client_id  = "client_id"  ;
		private const string name  = "name"  ;
		private const string created  = "created"  ;
		private const string pport  = "pport"  ;
		/// <summary>
		/// Protected rather than private, so subclasses can also reach the members entry by key.
		/// </summary>
		protected const string members  = "members"  ;
		private const string owner  = "owner" ;
		
		
		private RoomPlayerInfo playerOwner ;
		private List<RoomPlayerInfo> membersList = new List<RoomPlayerInfo>() ;
		
		
		public RoomInfo (IDictionary allProperties, string[] customProperties = null) : base(allProperties, customProperties)
		{
			membersList.Clear () ;
			// The members entry must be a list whose elements are all dictionaries: a null list
			// makes the foreach throw, and an element of another type fails the foreach cast.
			IList membersDict = (IList)allProperties[members] ;
			
			foreach ( IDictionary memberDict in membersDict )
			{
				// Member wrappers get no custom property names, so their CustomProperties
				// dictionary is always empty.
				RoomPlayerInfo roomPlayerInfo = new RoomPlayerInfo( memberDict ) ;
				membersList.Add ( roomPlayerInfo ) ;
			}
			
			// A missing owner entry casts to null, so the wrapper holds a null dictionary and
			// throws only when one of its getters is called.
			playerOwner= new RoomPlayerInfo ( (IDictionary)allProperties [owner] ) ;
		}

		public int LobbyTcpPort
		{ 
			get {
				// Unboxing needs a boxed int exactly, so a boxed long such as 8080L throws
				// InvalidCastException; the other int and bool getters follow the same rule.
				return (int) this.allProperties [lobby_tcp_port] ;
			}
		}

		public int LobbyPort
		{ 
			get {
				return (int) this.allProperties [lobby_port] ;
			}
		}

		public int LobbyHttpPort
		{ 
			get {
				return (int) this.allProperties [lobby_http_port] ;
			}
		}

		public string CreatorDataCenter
		{ 
			get {
				return (string) this.allProperties [creator_datacenter] ;
			}
		}

		public string Pid
		{ 
			get {
				return (string) this.allProperties [pid] ;
			}
		}

		public int AvailableSlots
		{ 
			get {
				return (int) this.allProperties [available_slots] ;
			}
		}

		public string Id
		{ 
			get {
				return (string) this.allProperties [id] ;
			}
		}

		public int Capacity
		{ 
			get {
				return (int) this.allProperties [capacity] ;
			}
		}

		public int MemberCount
		{ 
			get {
				return (int) this.allProperties [member_count] ;
			}
		}

		public bool Full
		{ 
			get {
				return (bool) this.allProperties [full] ;
			}
		}

		public string ServerType
		{ 
			get {
				return (string) this.allProperties [server_type] ;
			}
		}

		public string ClientId
		{ 
			get {
				return (string) this.allProperties [client_id] ;
			}
		}

		public string Name
		{ 
			get {
				return (string) this.allProperties [name] ;
			}
		}

		public string Created
		{ 
			get {
				return (string) this.allProperties [created] ;
			}
		}

		public string Pport
		{ 
			get {
				// Read as a string, unlike the int pport in LobbyControllerInfo, so the dictionary
				// must hold a string here or the cast fails.
				return (string) this.allProperties [pport] ;
			}
		}

		public RoomPlayerInfo [] Members
		{ 
			get {
				// Returns a fresh array on each call, so reordering it leaves the room untouched;
				// the player objects are shared, though, so their setters do change the room's
				// data.
				return membersList.ToArray() ;
			}
		}
		
		public RoomPlayerInfo Owner
		{
			get {
				return playerOwner ;
			}
		}
		
		private string MembersToString ()
		{
			string result = "" ;
			// Puts a space after every player, so two players give "A B " with a trailing space.
			foreach ( RoomPlayerInfo player in membersList )
			{
				result += player.ToString () + " " ;
			}
			
			return result ;
		}

		/// <summary>
		/// Reads every typed property, so one missing or wrongly typed key makes the whole call
		/// throw.
		/// </summary>
		public override string ToString ()
		{
			return "lobby_tcp_port : " + LobbyTcpPort + " lobby_port : " + LobbyPort + " lobby_http_port : " +
				LobbyHttpPort + " creator_datacenter : " + CreatorDataCenter + " pid : " + Pid + " available_slots : " +
				AvailableSlots + " id : " + Id + " capacity : " + Capacity + " member_count : " + MemberCount + " full : " +
				Full + " server_type : " + ServerType + " client_id : " + ClientId + " name : " + Name + " created : " +
				Created + " pport : " + Pport + "members : " + MembersToString () + "owner : " + playerOwner.ToString ()  ;
			
		}
	}
	
	public class RoomPlayerInfo : VariableSizeInfo	
	{
		private const string credential = "credential" ;
		private const string fed_id = "fed_id" ;
		private const string client_id = "client_id" ;
		private const string name = "name" ;
		
		/// <summary>
		/// Only stores the dictionary; nothing is checked until a property is read.
		/// </summary>
		public RoomPlayerInfo(IDictionary allProperties, string[] customProperties = null) : base (allProperties,customProperties)
		{
			
		}
		
		public string Credential
		{ 
			get {
				return (string) allProperties [credential] ;
			}
			
			set {
				// Writes through to the wrapped dictionary, so the change is also visible through
				// AllProperties and to any holder of the same dictionary.
				allProperties[credential] = value ;
			}
		}
		
		public string FedId
		{ 
			get {
				return (string) allProperties [fed_id] ;
			}
		}
		
		public string ClientId
		{ 
			get {
				return (string) allProperties [client_id] ;
			}
		}
		
		public string Name
		{ 
			get {
				return (string) allProperties [name] ;
			}
			set {
				allProperties[name] = value ;
			}
		}
		
		override public string ToString ()
		{
			return "credential : "+Credential+" fed id : "+FedId+" client id : "+ClientId+" name : "+Name;
		}
	}
	
	[Serializable]
	public class UserProfile{
	    public string created  ;
	    public string credential  ;
	    public string current_client_id  ;
	    public string datacenter  ;
	    public string fed_id  ;
	    public string last_session  ;
	    public string modified  ;
	    public int total_playtime  ;
	    public int total_spent  ;
	    public int total_transactions  ;
	}

	/// <summary>
	/// Base for wrappers whose set of keys can vary; subclasses read their fixed keys from
	/// allProperties.
	/// </summary>
	public class VariableSizeInfo
	{
		
		protected IDictionary allProperties ;
		/// <summary>
		/// Names of extra keys the caller wants returned by CustomProperties; it may be null.
		/// </summary>
		protected string [] customProperties ;
		
		
		public VariableSizeInfo ( IDictionary allProperties, string [] customProperties = null)
		{
			this.allProperties = allProperties ;
			this.customProperties = customProperties ;
		}
		
		public IDictionary AllProperties {
			
			get {
				return allProperties ;
			}
		}
		
		public Dictionary <string,object> CustomProperties
		{
			get {
				// A new dictionary is built on each access, so callers can change it without
				// touching allProperties.
				Dictionary <string,object> result = new Dictionary <string,object> () ;
				if ( customProperties !=null )
				{
					foreach ( string custom in customProperties)
					{
						// Assigning by indexer instead of calling Add lets a name that appears
						// twice collapse into one entry instead of throwing.
						result[custom] = allProperties [custom];
					}
				
				}
				return result ;
			}
			
		}
		
	}

	
	public static class Utils 	
	{
		/// <summary>
		/// For a HostInfo this yields the entries "hostname" and "port"; DeclaredOnly leaves out
		/// inherited fields, and properties are never included; a null obj throws at GetType.
		/// </summary>
		public static Dictionary <string,object> GetCustomProperties ( object obj)	
		{
			Dictionary <string,object> result = new Dictionary <string,object>();
			FieldInfo[] fields = obj.GetType().GetFields( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly );
			
			foreach ( FieldInfo field in fields )
			{
				result [ field.Name ] = field.GetValue ( obj ) ;
			}
			
			return result ;
		}
		
	}
	
	/// <summary>
	/// The values match the standard HTTP status numbers, so an integer response code can be cast
	/// straight to this enum.
	/// </summary>
	public enum HTTPCodes{
	  OK = 200,
	  NOT_FOUND = 404,
	  CONFLICT = 409,
	  SERVICE_UNAVAILABLE = 503,
	}

}
