/*
 * Client for the player web service. The constructor builds one AsyncCall per remote operation,
 * each with its own name string and the service URL. Each public method then sends its arguments
 * as JSON-RPC through the shared queue, using the matching call. The type argument of each public
 * AsyncCall field gives that call's reply type. Most methods pass plain positional arguments, but
 * profile updates, global message requests and sending a message each wrap theirs in one request
 * object.
 */
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;

namespace GalsaNia.BW.Game.Core.WebServices {
    public class PlayerService : BaseService {
	    public AsyncCall<OnlineUser> login;
	    public AsyncCall<OnlineUser> loginByToken;
		public AsyncCall<OnlineProfile> getProfile;
		public AsyncCall<OnlineProfile> getProfileByName;
		public AsyncCall<OnlineUser> updateProfile;

		public AsyncCall<SetWatchlistResponse> addUserToWatchlist;
		public AsyncCall<SetWatchlistResponse> removeUserFromWatchlist;
		public AsyncCall<GetWatchlistResponse> getWatchlist;

		public AsyncCall<GetMessagesResponse> getMessages;
		public AsyncCall<GetMessageResponse> getMessage;
		public AsyncCall<SendMessageResponse> sendMessage;
		public AsyncCall<SetDiscardedResponse> discardMessage;
		public AsyncCall<SetDeletedResponse> deleteMessage;

		public AsyncCall<GetGlobalMessagesResponse> getGlobalMessages;


		public PlayerService(JsonRpcMessageQueue queue, string url) : base(queue, url) {
		    // Each call object is built once here and reused for every later request of that kind.
		    login = new AsyncCall<OnlineUser>("login", url);
		    loginByToken = new AsyncCall<OnlineUser>("loginByToken", url);
		    getProfile = new AsyncCall<OnlineProfile>("getProfile", url);
			getProfileByName = new AsyncCall<OnlineProfile>("getProfileByName", url);
			updateProfile = new AsyncCall<OnlineUser>("updateProfile", url);

			addUserToWatchlist = new AsyncCall<SetWatchlistResponse>("addUserToWatchlist", url);
			removeUserFromWatchlist = new AsyncCall<SetWatchlistResponse>("removeUserFromWatchlist", url);
			getWatchlist = new AsyncCall<GetWatchlistResponse>("getWatchlist", url);

			getMessages = new AsyncCall<GetMessagesResponse>("getMessages", url);
			getMessage = new AsyncCall<GetMessageResponse>("getMessage", url);
			sendMessage = new AsyncCall<SendMessageResponse>("sendMessage", url);
			discardMessage = new AsyncCall<SetDiscardedResponse>("discardMessage", url);
			deleteMessage = new AsyncCall<SetDeletedResponse>("deleteMessage", url);

			getGlobalMessages = new AsyncCall<GetGlobalMessagesResponse>("getGlobalMessages", url);
		}



		public void Login(string username, string password, string gameVersion) {
			// The three values go out as positional arguments in this order, so reordering them
			// changes what the service receives.
			CallJsonRpc(login, username, password, gameVersion);
		}

		public void LoginByToken(string username, string tokenhash, string gameVersion) {
			// The token hash takes the password's place; otherwise the argument order is the same
			// as Login.
			CallJsonRpc(loginByToken, username, tokenhash, gameVersion);
		}


		public void GetProfileByName(string username) {
			CallJsonRpc(getProfileByName, username);
		}
			
		public void GetProfile(int userId) {
			CallJsonRpc(getProfile, userId);
		}

		public void UpdateProfile(int userId, string avatar_id, string realname, string languages, string hometown) {
			// The profile fields travel as one UpdateProfileRequest object instead of five
			// positional values.
			CallJsonRpc(updateProfile, new UpdateProfileRequest {
				userId = userId, avatar_id = avatar_id, realname = realname, languages = languages, hometown = hometown});
		}

		public void GetWatchlist(int userId) {
			CallJsonRpc(getWatchlist, userId);
		}

		public void AddUserToWatchlist(int userId, string friendName) {
			// Adding and removing watchlist users take the same two arguments and share
			// SetWatchlistResponse as their reply type.
			CallJsonRpc(addUserToWatchlist, userId, friendName);
		}

		public void RemoveUserFromWatchlist(int userId, string friendName) {
			CallJsonRpc(removeUserFromWatchlist, userId, friendName);
		}

		public void GetMessages(int userId) {
			CallJsonRpc(getMessages, userId);
		}

		public void GetGlobalMessages(string version, string language) {
			// Version and language go out inside one GetGlobalMessagesRequest object, with no user
			// id.
			CallJsonRpc(getGlobalMessages, new GetGlobalMessagesRequest {
				version = version, language = language});
		}

		public void GetMessage(int userId, int msgId) {
			// The user id comes before the message id, the same order DiscardMessage and
			// DeleteMessage use.
			CallJsonRpc(getMessage, userId, msgId);
		}

		public void SendMessage(int userId, string receiverName, string message, int lastMessage) {
			// The sender id, receiver name, text and lastMessage number go out together as one
			// SendMessageRequest object.
			CallJsonRpc(sendMessage, new SendMessageRequest {
				userId = userId, receiverName = receiverName, message = message, lastMessage = lastMessage});
		}

		public void DiscardMessage(int userId, int msgId) {
			CallJsonRpc(discardMessage, userId, msgId);
		}

		public void DeleteMessage(int userId, int msgId) {
			CallJsonRpc(deleteMessage, userId, msgId);
		}
	}
}
