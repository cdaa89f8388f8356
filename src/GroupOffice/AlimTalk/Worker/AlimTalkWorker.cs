/*
 * Runs pub-sub message (talk) requests against the server: listing talks, reading or deleting one
 * message, listing user groups, and posting a message to a company or a circle. Each public
 * Command method stores its arguments in the base class's mParamMap under a fixed key and then
 * calls initCommand with a command code. excuteCommand later switches on mCommand, reads the same
 * keys back and calls the matching private method. Each private method performs one synchronous
 * ServerData call and reports either the reply or an error through SetResult.
 */
using GroupOffice.AlimTalk.TransObject;
using GroupOffice.Chat.TransObject;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Properties;
using GroupOffice.Util;
using System;
using System.ComponentModel;
using System.Linq;

namespace GroupOffice.AlimTalk.Worker
{
	internal class AlimTalkWorker : ServerWorkerBase
	{
		/// <summary>
		/// Command codes passed to initCommand and matched in excuteCommand; both send variants
		/// share code 2, so the server call is the same for company and circle sends.
		/// </summary>
		private const int CMD_TALK_LIST = 1;
		private const int CMD_SEND_PUBSUB_CIRCLE = 2;
		private const int CMD_TALK_DETAIL = 3;
		private const int CMD_REMOVE_TALK = 4;
		private const int CMD_USERGROUP_LIST = 5;
		/// <summary>
		/// Keys into mParamMap that tie each Command method to excuteCommand; F_MESSAGEID and
		/// F_USERSEQ are written by both the detail and the remove command.
		/// </summary>
		private const string F_ALIMTALKLISTREQ_TO = "F_ALIMTALKLISTREQ_TO";
		private const string F_SENDPUBSUBCIRCLE_TO = "F_SENDPUBSUBCIRCLE_TO";
		private const string F_MESSAGEID = "F_MESSAGEID";
		private const string F_USERSEQ = "F_USERSEQ";

		public void GetTalkListCommand(int page, int offset)
		{
			AlimTalkListReqTO alimTalkListReqTO = new AlimTalkListReqTO();
			alimTalkListReqTO.page = page.ToString();
			// The offset argument is sent as the page size, and both numbers travel as strings:
			// page 2 with offset 20 gives page "2" and size "20".
			alimTalkListReqTO.size = offset.ToString();
			base.mParamMap.Add(F_ALIMTALKLISTREQ_TO, alimTalkListReqTO);
			base.initCommand(CMD_TALK_LIST, false);
		}

		public void GetTalkDetailCommand(string messageId, string userSeq)
		{
			base.mParamMap.Add(F_MESSAGEID, messageId);
			base.mParamMap.Add(F_USERSEQ, userSeq);
			base.initCommand(CMD_TALK_DETAIL, false);
		}

		public void GetUserGroupListCommand()
		{
			base.initCommand(CMD_USERGROUP_LIST, false);
		}

		public void RemoveTalkCommand(string messageId, string userSeq)
		{
			base.mParamMap.Add(F_MESSAGEID, messageId);
			base.mParamMap.Add(F_USERSEQ, userSeq);
			base.initCommand(CMD_REMOVE_TALK, false);
		}

		public void SendPubsubCompanyCommand(string userSeq, string message)
		{
			// Unlike the circle variant, accessTarget and exceptionTarget are left at their
			// defaults here.
			SendPubsubReqTO sendPubsubReqTO = new SendPubsubReqTO();
			sendPubsubReqTO.userSeq = userSeq;
			sendPubsubReqTO.message = message;
			// The resource is taken from the current XMPP session data at the moment the command
			// is queued, not when it runs.
			sendPubsubReqTO.resource = ApplicationCommonData.data.Xmpp.Resource;
			base.mParamMap.Add(F_SENDPUBSUBCIRCLE_TO, sendPubsubReqTO);
			base.initCommand(CMD_SEND_PUBSUB_CIRCLE, false);
		}

		public void SendPubsubCircleCommand(string userSeq, string message, CircleData accessTarget, CircleData exceptionTarget)
		{
			SendPubsubReqTO sendPubsubReqTO = new SendPubsubReqTO();
			sendPubsubReqTO.userSeq = userSeq;
			sendPubsubReqTO.message = message;
			sendPubsubReqTO.accessTarget = accessTarget;
			sendPubsubReqTO.exceptionTarget = exceptionTarget;
			sendPubsubReqTO.resource = ApplicationCommonData.data.Xmpp.Resource;
			base.mParamMap.Add(F_SENDPUBSUBCIRCLE_TO, sendPubsubReqTO);
			base.initCommand(CMD_SEND_PUBSUB_CIRCLE, false);
		}

		/// <summary>
		/// Has the DoWork handler signature of System.ComponentModel's BackgroundWorker; a command
		/// code with no case falls through and sets no result.
		/// </summary>
		protected override void excuteCommand(object sender, DoWorkEventArgs e)
		{
			switch (base.mCommand)
			{
				case CMD_TALK_LIST:
					{
						GetTalkListToServer((AlimTalkListReqTO)base.mParamMap[F_ALIMTALKLISTREQ_TO]);
						break;
					}
				case CMD_SEND_PUBSUB_CIRCLE:
					{
						sendPubsubMessageToServer((SendPubsubReqTO)base.mParamMap[F_SENDPUBSUBCIRCLE_TO]);
						break;
					}
				case CMD_TALK_DETAIL:
					{
						// The as casts yield null when a key holds something other than a string,
						// and that null is concatenated into the URL as an empty piece.
						GetTalkDetailToServer(base.mParamMap[F_MESSAGEID] as string, base.mParamMap[F_USERSEQ] as string);
						break;
					}
				case CMD_REMOVE_TALK:
					{
						RemoveTalkMessage(base.mParamMap[F_MESSAGEID] as string, base.mParamMap[F_USERSEQ] as string);
						break;
					}
				case CMD_USERGROUP_LIST:
					{
						GetUserGroupListToServer();
						break;
					}
			}
		}

		private void GetUserGroupListToServer()
		{
			if (!base.isWorkerCancel)
			{
				try
				{
					UserGroupListTO userGroupListTO = new UserGroupListTO();
					ServerData serverData = new ServerData();
					// No request object is sent; the whole request is the user group list URL
					// under the server context.
					userGroupListTO = serverData.GetSyncCommand<UserGroupListTO>(string.Concat(UrlManager.GetServerContext(), UrlManager.URL_USERGROUP_LIST), (BaseReqTransObject)null);
					// When IsUnAuthenticate reports true, the same request is issued again by
					// recursion; the isWorkerCancel check at the top is the only exit this method
					// offers from that repetition.
					if (!base.IsUnAuthenticate<UserGroupListTO>(userGroupListTO))
					{
						base.SetResult(base.MakeResult(userGroupListTO.code, userGroupListTO.message, userGroupListTO.name, userGroupListTO));
					}
					else
					{
						GetUserGroupListToServer();
					}
				}
				catch (GOException gOException)
				{
					// GOException is caught before the general handler so its own GoCode and
					// GoMessage reach the result instead of the workflow error.
					Logger.writeError(new string[] { "AlimTalkWorker/GetUserGroupListToServer GOException ", gOException.Message });
					base.SetResult(base.MakeResult(gOException.GoCode, gOException.GoMessage, gOException));
				}
				catch (Exception exception)
				{
					Logger.writeError(new string[] { "AlimTalkWorker/GetUserGroupListToServer Exception ", exception.Message });
					// Any other failure is reported with the fixed workflow error code and
					// localized message, keeping the original exception attached.
					base.SetResult(base.MakeResult(GOExCode.ERR_C_WORKFLOW, Resources.MSG_ERR_WORKFLOW, exception));
				}
			}
		}

		private void GetTalkListToServer(AlimTalkListReqTO param)
		{
			if (!base.isWorkerCancel)
			{
				try
				{
					AlimTalkListTO alimTalkListTO = new AlimTalkListTO();
					ServerData serverData = new ServerData();
					// The list request object is handed to GetSyncCommand, and ServerData decides
					// how its page and size reach the server.
					alimTalkListTO = serverData.GetSyncCommand<AlimTalkListTO>(string.Concat(UrlManager.GetServerContext(), UrlManager.URL_CHAT_PUBSUBS_CIRCLE), param);
					if (!base.IsUnAuthenticate<AlimTalkListTO>(alimTalkListTO))
					{
						base.SetResult(base.MakeResult(alimTalkListTO.code, alimTalkListTO.message, alimTalkListTO.name, alimTalkListTO));
					}
					else
					{
						GetTalkListToServer(param);
					}
				}
				catch (GOException gOException)
				{
					Logger.writeError(new string[] { "AlimTalkWorker/GetTalkListToServer GOException ", gOException.Message });
					base.SetResult(base.MakeResult(gOException.GoCode, gOException.GoMessage, gOException));
				}
				catch (Exception exception)
				{
					Logger.writeError(new string[] { "AlimTalkWorker/GetTalkListToServer Exception ", exception.Message });
					base.SetResult(base.MakeResult(GOExCode.ERR_C_WORKFLOW, Resources.MSG_ERR_WORKFLOW, exception));
				}
			}
		}

		private void GetTalkDetailToServer(string messageId, string userSeq)
		{
			if (!base.isWorkerCancel)
			{
				try
				{
					AlimTalkDetailTO alimTalkDetailTO = new AlimTalkDetailTO();
					ServerData serverData = new ServerData();
					// The message id goes into the path and userSeq into the query: with messageId
					// "m1" and userSeq "7" the URL ends in URL_CHAT_PUBSUBS_CIRCLE +
					// "/m1?userSeq=7".
					alimTalkDetailTO = serverData.GetSyncCommand<AlimTalkDetailTO>(string.Concat(UrlManager.GetServerContext(), UrlManager.URL_CHAT_PUBSUBS_CIRCLE, "/", messageId, "?userSeq=", userSeq), (BaseReqTransObject)null);
					if (!base.IsUnAuthenticate<AlimTalkDetailTO>(alimTalkDetailTO))
					{
						base.SetResult(base.MakeResult(alimTalkDetailTO.code, alimTalkDetailTO.message, alimTalkDetailTO.name, alimTalkDetailTO));
					}
					else
					{
						GetTalkDetailToServer(messageId, userSeq);
					}
				}
				catch (GOException gOException)
				{
					Logger.writeError(new string[] { "AlimTalkWorker/GetTalkDetailToServer GOException ", gOException.Message });
					base.SetResult(base.MakeResult(gOException.GoCode, gOException.GoMessage, gOException));
				}
				catch (Exception exception)
				{
					Logger.writeError(new string[] { "AlimTalkWorker/GetTalkDetailToServer Exception ", exception.Message });
					base.SetResult(base.MakeResult(GOExCode.ERR_C_WORKFLOW, Resources.MSG_ERR_WORKFLOW, exception));
				}
			}
		}

		private void RemoveTalkMessage(string messageId, string userSeq)
		{
			if (!base.isWorkerCancel)
			{
				try
				{
					BaseTransObject baseTransObject = new BaseTransObject();
					ServerData serverData = new ServerData();
					// Same URL shape as the detail request, but sent as a DELETE; only the generic
					// code, message and name of the reply are used.
					baseTransObject = serverData.DeleteSyncCommand<BaseTransObject>(string.Concat(UrlManager.GetServerContext(), UrlManager.URL_CHAT_PUBSUBS_CIRCLE, "/", messageId, "?userSeq=", userSeq), null);
					if (!base.IsUnAuthenticate<BaseTransObject>(baseTransObject))
					{
						base.SetResult(base.MakeResult(baseTransObject.code, baseTransObject.message, baseTransObject.name, baseTransObject));
					}
					else
					{
						RemoveTalkMessage(messageId, userSeq);
					}
				}
				catch (GOException gOException)
				{
					Logger.writeError(new string[] { "AlimTalkWorker/RemoveTalkMessage GOException ", gOException.Message });
					base.SetResult(base.MakeResult(gOException.GoCode, gOException.GoMessage, gOException));
				}
				catch (Exception exception)
				{
					Logger.writeError(new string[] { "AlimTalkWorker/RemoveTalkMessage Exception ", exception.Message });
					base.SetResult(base.MakeResult(GOExCode.ERR_C_WORKFLOW, Resources.MSG_ERR_WORKFLOW, exception));
				}
			}
		}

		private void sendPubsubMessageToServer(SendPubsubReqTO param)
		{
			if (!base.isWorkerCancel)
			{
				// ServerData is created outside the try here so the timeout can be set on it
				// before the post.
				ServerData serverData = new ServerData();
				try
				{
					// The timeout is raised to 180000 for this call only, because each send builds
					// its own ServerData.
					serverData.SetTimeOut(180000);
					// The request is posted as the JSON produced by ToJsonParam, including the
					// resource and any circle targets.
					SendMessageTO sendMessageTO = serverData.PostSyncCommand<SendMessageTO>(string.Concat(UrlManager.GetServerContext(), UrlManager.URL_CHAT_PUBSUBS_CIRCLE), param.ToJsonParam());
					if (!base.IsUnAuthenticate<SendMessageTO>(sendMessageTO))
					{
						base.SetResult(base.MakeResult(sendMessageTO.code, sendMessageTO.message, sendMessageTO.name, sendMessageTO));
					}
					else
					{
						sendPubsubMessageToServer(param);
					}
				}
				catch (GOException gOException)
				{
					Logger.writeError(new string[] { "AlimTalkWorker/sendPubsubMessageToServer GOException ", gOException.Message });
					base.SetResult(base.MakeResult(gOException.GoCode, gOException.GoMessage, gOException));
				}
				catch (Exception exception)
				{
					Logger.writeError(new string[] { "AlimTalkWorker/sendPubsubMessageToServer Exception ", exception.Message });
					base.SetResult(base.MakeResult(GOExCode.ERR_C_WORKFLOW, Resources.MSG_ERR_WORKFLOW, exception));
				}
			}
		}
	}
}
