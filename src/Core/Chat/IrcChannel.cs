/*
 * Keeps one chat channel's user list and a bounded message history in step with a shared protocol
 * object. Join asks the protocol to join and then subscribes to its events, and Part reverses both
 * steps. Each incoming event is filtered by comparing its channel name with the public name field.
 * Matching events become user or message changes, which raise UsersChanged or MessagesChanged for
 * listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Chat
{
	public class IrcChannel
	{
		public string name;
		public bool visible;
		public string topic;


		public event UsersChangedHandler UsersChanged;
		public event MessagesChangeHandler MessagesChanged;


		private GalsaNiaIrcProtocol _protocol;


		private List<IrcUser> _users = new List<IrcUser>();

		public int NumberOfUsers
		{
			get { return _users.Count; }
		}

		/// <summary>
		/// Upper bound on stored messages. AddMessage trims to it, so a lowered value takes effect
		/// on the next message.
		/// </summary>
		public int messageBufferSize = 50;
		private Queue<ChatMessage> _messages = new Queue<ChatMessage>();


		public IrcChannel(GalsaNiaIrcProtocol protocol)
		{
			_protocol = protocol;
		}


		public IEnumerable<IrcUser> Users
		{
			get { return _users; }
		}

		public IEnumerable<ChatMessage> Messages
		{
			get { return _messages; }
		}


		public void Join()
		{
			_protocol.Join(this);

			_protocol.UsersReceived += _protocol_UsersReceived;
			_protocol.UserJoinedChannel += _protocol_UserJoinedChannel;
			_protocol.UserPartedChannel += _protocol_UserPartedChannel;
			_protocol.ChannelReceivedNewMessage += _protocol_ChannelReceivedNewMessage;
			_protocol.UserReceivedNewMessage += _protocol_UserReceivedNewMessage;
		}

		public void Part()
		{
			_protocol.Part(this);

			_protocol.UsersReceived -= _protocol_UsersReceived;
			_protocol.UserJoinedChannel -= _protocol_UserJoinedChannel;
			_protocol.UserPartedChannel -= _protocol_UserPartedChannel;
			_protocol.ChannelReceivedNewMessage -= _protocol_ChannelReceivedNewMessage;
			_protocol.UserReceivedNewMessage -= _protocol_UserReceivedNewMessage;
		}

		public void RefreshUserList()
		{
			_protocol.Names(this);
		}

		/// <summary>
		/// Lookup is by name, so a nick already present adds nothing.
		/// </summary>
		private void AddUser(string nick)
		{
			// make sure we don't have him already
			IrcUser user = _users.Find(u => u.name == nick);

			if (user == null)
				AddUser(new IrcUser { name = nick });
		}
		/// <summary>
		/// Raises UsersChanged only when the list actually grew.
		/// </summary>
		private void AddUser(IrcUser user)
		{
			if (!_users.Contains(user))
			{
				_users.Add(user);
				FireUsersChanged();
			}
		}
		private void RemoveUser(string nick)
		{
			IrcUser user = _users.Find(u => u.name == nick);

			if (user != null)
				RemoveUser(user);
		}
		private void RemoveUser(IrcUser user)
		{
			if (_users.Contains(user))
			{
				_users.Remove(user);
				FireUsersChanged();
			}
		}

		private void FireUsersChanged()
		{
			if (UsersChanged != null) UsersChanged(this);
		}

		/// <summary>
		/// Replaces the whole list and always raises UsersChanged, even when nothing differs.
		/// </summary>
		private void SetUsers(IrcUser[] users)
		{
			_users.Clear();
			_users.AddRange(users);
			FireUsersChanged();
		}

		private void AddMessage(string sender, string message, string target)
		{
			ChatMessage m = new ChatMessage(sender, message, target);

			_messages.Enqueue(m);

			// Drops the oldest first. For example, with the default 50, the 51st message pushes
			// the first one out and leaves 50.
			while (_messages.Count > messageBufferSize)
				_messages.Dequeue();

			FireMessagesChanged();
		}

		private void FireMessagesChanged()
		{
			if (MessagesChanged != null) MessagesChanged(this);
		}

		private void AddSystemMessage(string message)
		{
			AddMessage("System", message, "");
		}

		void _protocol_UsersReceived(string channelName, IrcUser[] users)
		{
			if (channelName != name)
				return;

			// Users with null or empty names are dropped before the list is replaced.
			SetUsers(users.Where(user => !string.IsNullOrEmpty(user.name)).ToArray());
		}
		void _protocol_UserJoinedChannel(string channelName, string nick)
		{
			// The nick is trimmed before the empty check and lookup, so " bob " and "bob" match
			// the same stored user.
			nick = nick.Trim();
			if (channelName != name || string.IsNullOrEmpty(nick))
				return;

			AddUser(nick);
		}
		void _protocol_UserPartedChannel(string channelName, string nick)
		{
			nick = nick.Trim();
			if (channelName != name || string.IsNullOrEmpty(nick))
				return;

			RemoveUser(nick);
		}
		void _protocol_ChannelReceivedNewMessage(string channelName, string userName, string message)
		{
			// Only messages addressed to this channel are stored.
			if (channelName != name)
				return;

			AddMessage(userName, message, channelName);
		}
		/// <summary>
		/// There is no channel-name check here. While subscribed, each direct message is stored
		/// with its target in every joined channel.
		/// </summary>
		void _protocol_UserReceivedNewMessage(string target, string userName, string message)
		{
			AddMessage(userName, message, target);
		}

		public delegate void UsersChangedHandler(IrcChannel channel);
		public delegate void MessagesChangeHandler(IrcChannel channel);
	}
}
