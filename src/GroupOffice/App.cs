/*
 * Starts and stops the desktop application and holds its process-wide services. The constructor
 * wires the named-pipe listener and the dispatcher's unhandled-exception hook, then initializes
 * CefSharp. OnStartup runs in a fixed order: culture and logging, command-line arguments, SSO
 * settings, a same-session duplicate check, database version check, pipe listening, update file
 * swap, render mode and language resources. A second instance sends "replicate" through the pipe
 * and shuts down, and the first instance raises ReplicateExeEvent when that arrives. The XMPP
 * service is created lazily, its chat and presence events are marshalled to the UI thread, and it
 * is closed on exit or fatal error.
 */
using agsXMPP.protocol.client;
using GroupOffice.Chat.TransObject;
using GroupOffice.Common;
using GroupOffice.Common.Sqlite;
using GroupOffice.Main;
using GroupOffice.Service;
using GroupOffice.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

namespace GroupOffice
{
	public partial class App : System.Windows.Application
	{
		/// <summary>
		/// Signature of ReplicateExeEvent; the string is the raw text received on the pipe.
		/// </summary>
		public delegate void ReplicateExeDelegate(string NewMessage);

		/// <summary>
		/// Created and subscribed in the constructor, but listening only starts in OnStartup after
		/// this process is known to be the first instance.
		/// </summary>
		private PipeServer mPipeServer;
		/// <summary>
		/// Set to true only on the path where another instance already runs and this one shuts
		/// itself down.
		/// </summary>
		public bool isDuplication = false;
		private XmppService xmppService;
		// 받은 채팅 메시지와 presence 를 처리한다 (MainWindow 가 트레이 알림을 구독)
		public readonly ChatMessageDispatcher mChatMessageDispatcher = new ChatMessageDispatcher();
		/// <summary>
		/// Read-only view of the shared XMPP service; null until GetXmppService(username) creates
		/// it and again after StopXmppService.
		/// </summary>
		public XmppService mXmppService
		{
			get
			{
				return this.xmppService;
			}
		}
		public MainWindow MainWindow
		{
			get;
			set;
		}

		/// <summary>
		/// Starts with an empty handler so PipesMessageHandler can raise it without a null check
		/// even when nobody subscribed.
		/// </summary>
		public event App.ReplicateExeDelegate ReplicateExeEvent = delegate { };

		public App()
		{
			this.mPipeServer = new PipeServer();
			this.mPipeServer.PipeMessage += new DelegateMessage(this.PipesMessageHandler);
			base.Dispatcher.UnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(this.OnDispatcherUnhandledException);
			CefSharp.Cef.Initialize();
		}
		/// <summary>
		/// Chooses the style dictionary by exact culture name: "ja-JP" and "vi-VN" get their own
		/// files, and any other culture, such as "ko-KR" or "en-US", gets the default one.
		/// </summary>
		private void SetLanguageDictionary()
		{
			ResourceDictionary resourceDictionary = new ResourceDictionary();
			string currentCulture = Thread.CurrentThread.CurrentCulture.ToString();
			switch (currentCulture)
			{
				case "ja-JP":
					resourceDictionary.Source = new Uri("/Common/Control/ControlStyleDictionary.ja-JP.xaml", UriKind.Relative);
					break;
				case "vi-VN":
					resourceDictionary.Source = new Uri("/Common/Control/ControlStyleDictionary.vi-VN.xaml", UriKind.Relative);
					break;
				default:
					resourceDictionary.Source = new Uri("/Common/Control/ControlStyleDictionary.xaml", UriKind.Relative);
					break;
			}
			this.Resources.MergedDictionaries.Add(resourceDictionary);
		}
		/// <summary>
		/// Logs the exception, shows a Yes/No dialog, and shuts down CefSharp, XMPP and the
		/// application unless Yes was chosen.
		/// </summary>
		private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			Logger.writeError(new string[]
			{
				"OnDispatcherUnhandledException " + e.Exception
			});
			ControlUtil.IsValidDotNetVersion();
			DialogResult dialogResult = this.ShowExceptionDialog(e.Exception);
			if (dialogResult != System.Windows.Forms.DialogResult.Yes)
			{
				CefSharp.Cef.Shutdown();
				this.StopXmppService();
				System.Windows.Application.Current.Shutdown();
			}
			// Marked handled in both branches, so after Yes the application keeps running instead
			// of terminating.
			e.Handled = true;
		}
		public DialogResult ShowExceptionDialog(System.Exception e)
		{
			string caption = "LorbenexOffice";
			// The message shows the exception type, the local time it was shown and the exception
			// message under the two localized explanation lines.
			string text = GroupOffice.Properties.Resources.MSG_UNHANDLE_EXCEPTION + Environment.NewLine + GroupOffice.Properties.Resources.MSG_IGNORE_EXCEPTION + Environment.NewLine + Environment.NewLine + "Exception : " + e.GetType() + Environment.NewLine + "Occured Time : " + DateTime.Now.ToString() + Environment.NewLine + "Message : " + e.Message + Environment.NewLine;
			MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.YesNo;
			MessageBoxIcon icon = MessageBoxIcon.Hand;
			return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			// The resources culture is set first so every localized string read during startup
			// uses the current culture.
			GroupOffice.Properties.Resources.Culture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name);
			Logger.initLogger();
			BuildConfigExcutor.InitDefaultConfig();
			// Must run before initSSODefaultConfig, which looks up "--sso-host" in the dictionary
			// built here.
			this.SetStartArgumentDictionary(e.Args);
			this.initSSODefaultConfig();
			Logger.writeInfo(new string[]
			{
				"App/OnStartup initLogger StartupEventArgs=",
				e.ToString()
			});
			// The session id scopes the pipe name, so instances in different Windows sessions
			// neither see nor signal each other.
			int sessionId = Process.GetCurrentProcess().SessionId;
			// GetSameApplicationCount returns 0 or a count above 1, so this branch means at least
			// two live instances share this session.
			if (this.GetSameApplicationCount() > 1)
			{
				FileUtil.WriteReplicateLog("App/OnStartup aleady started App PipSender");
				PipeClient pipeClient = new PipeClient();
				// Tells the running instance over its pipe that a second launch happened, with
				// 1000 as the send timeout, before this process exits.
				pipeClient.Send("replicate", PipeServer.SERVERNAME + sessionId, 1000);
				this.isDuplication = true;
				FileUtil.WriteReplicateLog("App/OnStartup send pipe msg after ShutDown");
				System.Windows.Application.Current.Shutdown();
				// Returning here skips the rest of startup, including listening on the pipe and
				// base.OnStartup.
				return;
			}
			Logger.writeInfo(new string[]
			{
				"App/OnStartup SQLite Init ProcessId=" + Process.GetCurrentProcess().Id.ToString()
			});
			SqliteData sqliteData = new SqliteData();
			// When the version check returns true, the favorite revision, today sequence,
			// organization revision and sort flag are cleared.
			if (sqliteData.CheckDatabaseVersion())
			{
				ApplicationConfigData.GetConfig().SetFavoriteRevnum("");
				ApplicationConfigData.GetConfig().ClearTodaySequence();
				ApplicationConfigData.GetConfig().ClearOrgRevision();
				ApplicationConfigData.GetConfig().ClearSortFlag();
			}
			Logger.writeInfo(new string[]
			{
				"App/OnStartup Listen Pipe Server SERVERNAME=" + PipeServer.SERVERNAME + sessionId
			});
			this.mPipeServer.Listen(PipeServer.SERVERNAME + sessionId);
			if (ApplicationConfigData.GetConfig().GetAutoExecuteFlag())
			{
				ControlUtil.AddStartUpRegist();
			}
			// The Count guard avoids indexing an empty array; "update" has no '=', so
			// SetStartArgumentDictionary ignores it and only this check sees it.
			if (e.Args.Count<string>() > 0 && e.Args[0].Equals("update"))
			{
				this.ChangeGOUpdate();
			}
			ControlUtil.ResetMaxConnection();
			ApplicationCommonData.data.WasHost = ApplicationConfigData.GetConfig().GetHost();
			// Software-only rendering is forced when hardware acceleration is switched off in the
			// configuration.
			System.Windows.Media.RenderOptions.ProcessRenderMode = (ApplicationConfigData.GetConfig().IsHardwareAccel() ? System.Windows.Interop.RenderMode.Default : System.Windows.Interop.RenderMode.SoftwareOnly);
			Logger.writeInfo(new string[]
			{
				"App/OnStartup RENDERMODE=" + System.Windows.Media.RenderOptions.ProcessRenderMode.ToString()
			});
			this.SetLanguageDictionary();
			base.OnStartup(e);
		}

		/// <summary>
		/// Keeps only arguments that split into exactly two parts on '=': "--sso-host=h1" becomes
		/// key "--sso-host" with value "h1", while "update" or "a=b=c" are dropped.
		/// </summary>
		private void SetStartArgumentDictionary(string[] args)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			for (int i = 0; i < args.Length; i++)
			{
				string text = args[i];
				string[] keyValue = text.Split(new char[]
				{
					'='
				});
				if (keyValue.Length == 2)
				{
					Logger.writeInfo(new string[]
					{
						"App/SetArgumentDictionary Start Argument :: key=" + keyValue[0] + ", value=" + keyValue[1]
					});
					// Dictionary.Add throws on a repeated key, so passing the same key twice fails
					// startup here.
					dictionary.Add(keyValue[0], keyValue[1]);
				}
			}
			ApplicationCommonData.data.StartArgument.ArgumentDictionary = dictionary;
		}

		/// <summary>
		/// In SSO build mode the host may come from "--sso-host", and saved password, messenger
		/// lock, auto login and auto start are all turned off.
		/// </summary>
		private void initSSODefaultConfig()
		{
			if (BuildConfig.GetConfig().isSSOLoginMode())
			{
				ApplicationCommonData.data.functionPolicy.UseSSOLogin = true;
				if (ApplicationCommonData.data.StartArgument.ArgumentDictionary.ContainsKey("--sso-host"))
				{
					ApplicationConfigData.GetConfig().SetHost(ApplicationCommonData.data.StartArgument.ArgumentDictionary["--sso-host"]);
				}
				ApplicationConfigData.GetConfig().SetSavePass(false);
				ApplicationConfigData.GetConfig().SetLockMessengerFlag(false);
				ApplicationConfigData.GetConfig().SetAutoLoginFlag(false);
				ApplicationConfigData.GetConfig().SetAutoExecuteFlag(false);
			}
		}

		/// <summary>
		/// Counts processes with this process name in the same session; with only one match the
		/// result is 0.
		/// </summary>
		private int GetSameApplicationCount()
		{
			int count = 0;
			Process currentProcess = Process.GetCurrentProcess();
			int sessionId = Process.GetCurrentProcess().SessionId;
			Process[] processesByName = Process.GetProcessesByName(currentProcess.ProcessName);
			List<Process> list = new List<Process>();
			for (int i = 0; i < processesByName.Length; i++)
			{
				Process process = processesByName[i];
				if (process.SessionId == sessionId)
				{
					list.Add(process);
				}
			}
			if (list.Count > 1)
			{
				foreach (Process current in list)
				{
					try
					{
						// A same-named process with exactly one thread is killed and not counted;
						// the current process is counted too, so one other full instance gives 2.
						if (current.Threads.Count == 1)
						{
							current.Kill();
						}
						else
						{
							count++;
						}
					}
					catch (System.Exception ex)
					{
						Logger.writeError(new string[]
						{
							"App/GetSameApplicationCount Kill Exception " + ex.Message
						});
					}
				}
			}
			return count;
		}
		/// <summary>
		/// Runs when the pipe server delivers a message; errors thrown by ReplicateExeEvent
		/// subscribers are logged rather than propagated.
		/// </summary>
		private void PipesMessageHandler(string message)
		{
			try
			{
				FileUtil.WriteReplicateLog("PipesMessageHandler message=" + message);
				this.ReplicateExeEvent(message);
			}
			catch (System.Exception ex)
			{
				Logger.writeError(new string[]
				{
					ex.Message
				});
			}
		}
		/// <summary>
		/// For the updater exe and each of five culture folders, a staged file named with a leading
		/// underscore replaces the current one.
		/// </summary>
		private void ChangeGOUpdate()
		{
			if (System.IO.File.Exists(FileUtil.GetApplicationPath() + "\\_GOUpdate.exe"))
			{
				// The old file is deleted first because File.Move throws when the destination
				// already exists.
				System.IO.File.Delete(FileUtil.GetApplicationPath() + "\\GOUpdate.exe");
				System.IO.File.Move(FileUtil.GetApplicationPath() + "\\_GOUpdate.exe", FileUtil.GetApplicationPath() + "\\GOUpdate.exe");
				Logger.writeInfo(new string[]
				{
					"App/OnStartup ChangeGOUpdate Change GOUpdate.exe"
				});
			}
			if (System.IO.File.Exists(FileUtil.GetApplicationPath() + "\\ja-JP\\_GOUpdate.resources.dll"))
			{
				System.IO.File.Delete(FileUtil.GetApplicationPath() + "\\ja-JP\\GOUpdate.resources.dll");
				System.IO.File.Move(FileUtil.GetApplicationPath() + "\\ja-JP\\_GOUpdate.resources.dll", FileUtil.GetApplicationPath() + "\\ja-JP\\GOUpdate.resources.dll");
				Logger.writeInfo(new string[]
				{
					"App/OnStartup ChangeGOUpdate Change \\ja-JP\\GOUpdate.resources.dll"
				});
			}
			if (System.IO.File.Exists(FileUtil.GetApplicationPath() + "\\ko-KR\\_GOUpdate.resources.dll"))
			{
				System.IO.File.Delete(FileUtil.GetApplicationPath() + "\\ko-KR\\GOUpdate.resources.dll");
				System.IO.File.Move(FileUtil.GetApplicationPath() + "\\ko-KR\\_GOUpdate.resources.dll", FileUtil.GetApplicationPath() + "\\ko-KR\\GOUpdate.resources.dll");
				Logger.writeInfo(new string[]
				{
					"App/OnStartup ChangeGOUpdate Change \\ko-KR\\_GOUpdate.resources.dll"
				});
			}
			if (System.IO.File.Exists(FileUtil.GetApplicationPath() + "\\zh-CHS\\_GOUpdate.resources.dll"))
			{
				System.IO.File.Delete(FileUtil.GetApplicationPath() + "\\zh-CHS\\GOUpdate.resources.dll");
				System.IO.File.Move(FileUtil.GetApplicationPath() + "\\zh-CHS\\_GOUpdate.resources.dll", FileUtil.GetApplicationPath() + "\\zh-CHS\\GOUpdate.resources.dll");
				Logger.writeInfo(new string[]
				{
					"App/OnStartup ChangeGOUpdate Change \\zh-CHS\\_GOUpdate.resources.dll"
				});
			}
			if (System.IO.File.Exists(FileUtil.GetApplicationPath() + "\\zh-CHT\\_GOUpdate.resources.dll"))
			{
				System.IO.File.Delete(FileUtil.GetApplicationPath() + "\\zh-CHT\\GOUpdate.resources.dll");
				System.IO.File.Move(FileUtil.GetApplicationPath() + "\\zh-CHT\\_GOUpdate.resources.dll", FileUtil.GetApplicationPath() + "\\zh-CHT\\GOUpdate.resources.dll");
				Logger.writeInfo(new string[]
				{
					"App/OnStartup ChangeGOUpdate Change \\zh-CHT\\_GOUpdate.resources.dll"
				});
			}
			if (System.IO.File.Exists(FileUtil.GetApplicationPath() + "\\vi-VN\\_GOUpdate.resources.dll"))
			{
				System.IO.File.Delete(FileUtil.GetApplicationPath() + "\\vi-VN\\GOUpdate.resources.dll");
				System.IO.File.Move(FileUtil.GetApplicationPath() + "\\vi-VN\\_GOUpdate.resources.dll", FileUtil.GetApplicationPath() + "\\vi-VN\\GOUpdate.resources.dll");
				Logger.writeInfo(new string[]
				{
					"App/OnStartup ChangeGOUpdate Change \\vi-VN\\_GOUpdate.resources.dll"
				});
			}
		}

		/// <summary>
		/// Creates the service only once; later calls return the existing instance and ignore
		/// username, so the handlers are never subscribed twice.
		/// </summary>
		public XmppService GetXmppService(string username)
		{
			if (this.xmppService == null)
			{
				this.xmppService = new XmppService(username);
				this.xmppService.OnChatMessage += new Action<ChatMessageTO>(this.XmppChatMessageHandler);
				this.xmppService.OnPresence += new Action<Presence>(this.XmppPresenceHandler);
			}
			return this.xmppService;
		}
		// XmppService 는 수신 스레드에서 알린다: UI 스레드에서 ChatMessageDispatcher 로
		private void XmppChatMessageHandler(ChatMessageTO cmto)
		{
			base.Dispatcher.BeginInvoke(new Action<ChatMessageTO>(this.mChatMessageDispatcher.dispatchChatMessageTO), cmto);
		}
		private void XmppPresenceHandler(Presence pre)
		{
			base.Dispatcher.BeginInvoke(new Action<Presence>(this.mChatMessageDispatcher.dispatchPresence), pre);
		}
		/// <summary>
		/// Returns the current service or null, and never creates one.
		/// </summary>
		public XmppService GetXmppService()
		{
			if (this.xmppService == null)
			{
				return null;
			}
			return this.xmppService;
		}
		/// <summary>
		/// Closes the connection and clears the field, so the next GetXmppService(username) builds
		/// a fresh service.
		/// </summary>
		public void StopXmppService()
		{
			if (this.xmppService != null)
			{
				this.xmppService.close();
				this.xmppService = null;
			}
		}
		/// <summary>
		/// Clears the reference without calling close, unlike StopXmppService.
		/// </summary>
		public void DestroyXmppService()
		{
			this.xmppService = null;
		}

		/// <summary>
		/// Shuts down CefSharp and closes the XMPP service when the application exits.
		/// </summary>
		private void Application_Exit(object sender, System.Windows.ExitEventArgs e)
		{
			Logger.writeInfo(new string[]
			{
				"App/Application_Exit"
			});
			CefSharp.Cef.Shutdown();
			this.StopXmppService();
		}
	}
}
