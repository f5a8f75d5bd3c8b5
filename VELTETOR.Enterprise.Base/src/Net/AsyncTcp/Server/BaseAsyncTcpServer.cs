using VELTETOR.Enterprise.Localization;
using VELTETOR.Enterprise.Net.AsyncTcp.EventArguments;
using VELTETOR.Enterprise.Net.AsyncTcp.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Net.AsyncTcp.Server
{
	/// <summary>
	/// Asynkroni serveren alt azaz TCP-konyvtar alapja
	/// </summary>
	public abstract class BaseAsyncTcpServer : IAsyncTcpDisposableServer
	{
		#region Esemenyek
		/// <summary>
		/// Adat erkezett esemeny.
		/// </summary>
		public event AsyncTcpServer_DataReceivedHandler DataReceived;

		/// <summary>
		/// Log uzenet esemenye.
		/// </summary>
		public event AsyncTcpServer_LogMessageHandler LogMessage;

		/// <summary>
		/// Klienskapcsolat bezarasanak esemenye.
		/// A klienskapcsolat automatikus bezarasa elott dobodik.
		/// </summary>
		public event AsyncTcpServer_BeforeCloseClientConnectionHandler BeforeCloseClientConnection;

		/// <summary>
		/// Klienskapcsolat letrejottenek esemenye.
		/// </summary>
		public event AsyncTcpServer_ClientConnectedHandler ClientConnected;
		#endregion Esemenyek

		#region Delegaltak
		/// <summary>
		/// Klienskapcsolat bezarasanak esemenykezeloje.
		/// </summary>
		public delegate void AsyncTcpServer_BeforeCloseClientConnectionHandler(object sender, ClientConnectionServerSideArgs connectionClientServerSideArgs);

		/// <summary>
		/// Klienskapcsolat letrejottenek esemenykezeloje.
		/// </summary>
		public delegate void AsyncTcpServer_ClientConnectedHandler(object sender, ClientConnectionServerSideArgs clientConnectionServerSideArgs);

		/// <summary>
		/// Adat erkezett esemenykezeloje.
		/// </summary>
		public delegate void AsyncTcpServer_DataReceivedHandler(object sender, ClientConnectionServerSideArgs connectionClientServerSideArgs);

		/// <summary>
		/// Log uzenet esemenykezeloje.
		/// </summary>
		public delegate void AsyncTcpServer_LogMessageHandler(object sender, LogMessageArgs logMessageArgs);
		#endregion Delegaltak

		#region Adattagok
		/// <summary>
		/// Kilepesi esemeny jelzi ha vege a folyamatnak.
		/// </summary>
		private ManualResetEvent exitEvent = null;

		/// <summary>
		/// Kapcsolat inditasi ido (szerver oldali)
		/// </summary>
		private DateTime serverStart;

		/// <summary>
		/// A TCP-konyvtar reszet kepezo socket figyelo azaz letrehozza a klienseket.
		/// </summary>
		private TcpListener tcpListener = null;

		/// <summary>
		/// Az AsyncTCPClient tipusa.
		/// </summary>
		private Type typeOfAsyncTCPClient;

		/// <summary>
		/// Kliens kapcsolat jelet mikor zarjuk a kapcsolatot ha nem erkezik adat x ideig.
		/// </summary>
		private TimeSpan clientConnectionTimeout;

		/// <summary>
		/// Ellenorzesi gyakorisag a klien kapcsolatok lezarasahoz.
		/// </summary>
		private TimeSpan checkConnectionClientInterval;

		/// <summary>
		/// Klienskapcsolatok ellenorzesere inditott szal.
		/// </summary>
		private Thread checkConnectionClientThread;

		/// <summary>
		/// A kapcsolat inditasahoz hasznalt port.
		/// </summary>
		private int port;

		/// <summary>
		/// Jelzi, hogy lezarja-e a klienskapcsolatot ha ures adatot kapunk.
		/// </summary>
		private bool isCloseClientConnectionOnEmptyRead = false;
		#endregion Adattagok

		#region Destruktor
		/// <summary>
		/// Destruktor.
		/// </summary>
		~BaseAsyncTcpServer()
		{
			//Disposing 
			Dispose(false);
		}
		#endregion Destruktor

		#region IDisposable implementacio
		private bool disposed = false;

		/// <summary>
		/// Forras felszabaditasa bezaras elott.
		/// </summary>
		public void Dispose()
		{
			//Kulso Erroforrasokat felszabaditja
			Dispose(true);
			//Garbage collectortol levesszuk
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Forras felszabaditasa bezaras elott.
		/// </summary>
		/// <param name="disposing">false = Gc altal letrehozott peldany felszabaditasa es igy csak a kezelt objektumokat fogja felszabaditani</param>
		protected virtual void Dispose(bool disposing)
		{
			// A second Dispose does nothing, because disposed is set only after all steps have
			// run.
			if (!disposed)
			{
				//Serverleallitasa
				Stop();

				//Kliensek felszabaditasa
				if (connectedClients != null)
				{
					// With the list null, accepted clients are no longer tracked and the timeout
					// check skips them.
					connectedClients = null;
				}

				//Kilepesi esemeny felszabaditasa
				if (exitEvent != null)
				{
					exitEvent.Close();
					exitEvent = null;
				}

				//Klienskapcsolatok ellenorzesere inditott szal leallitasa
				if (checkConnectionClientThread != null)
				{
					// This wakes the checker thread if it is blocked in its wait. The thread
					// catches the interrupt and leaves its loop.
					checkConnectionClientThread.Interrupt();
					checkConnectionClientThread = null;
				}

				disposed = true;
			}
		}
		#endregion

		#region Tulajdonsagok
		/// <summary>
		/// Kizarolagos hozzaferes a kilepesi esemenyhez.
		/// </summary>
		private ManualResetEvent ExitEvent
		{
			get
			{
				// The event is created on demand, so this getter never returns null. After Dispose
				// clears the field, the next access creates a new unset event.
				if (exitEvent == null)
				{
					exitEvent = new ManualResetEvent(false);
				}
				return exitEvent;
			}
		}
		
		/// <summary>
		/// Karakterkeszlet.
		/// </summary>
		private Encoding encoding = Encoding.Default;

		/// <summary>
		/// Karakterkeszlet.
		/// </summary>
		public Encoding Encoding
		{
			get { return encoding; }
			set { encoding = value; }
		}

		/// <summary>
		/// Kapcsolat inditasi ido (szerver oldali)
		/// </summary>
		public DateTime ServerStart
		{
			get { return serverStart; }
		}

		/// <summary>
		/// A TCP-konyvtar reszet kepezo socket figyelo azaz letrehozza a klienseket.
		/// </summary>
		public TcpListener TcpListener
		{
			get
			{
				if (tcpListener == null)
				{
					throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_TcpListener_UndefinedListener);
				}

				return tcpListener;
			}
		}

		/// <summary>
		/// Klienskapcsolatok.
		/// Ha a lista null akkor nem teszunk belole klienskapcsolatot automatikusan.
		/// </summary>
		private List<IAsyncServerSideTcpDisposableClient> connectedClients = new List<IAsyncServerSideTcpDisposableClient>();

		/// <summary>
		/// Szinkronizacios objektum a klienskapcsolatokhoz.
		/// </summary>
		private readonly object syncConnectedClients = new object();

		/// <summary>
		/// Klienskapcsolatok.
		/// Ha a lista null akkor nem teszunk belole klienskapcsolatot automatikusan.
		/// </summary>
		public List<IAsyncServerSideTcpDisposableClient> ConnectedClients
		{
			// This returns the live list, not a copy.
			get { return connectedClients; }
		}

		/// <summary>
		/// Az AsyncTCPClient tipusa.
		/// </summary>
		public Type TypeOfAsyncTCPClient
		{
			get { return typeOfAsyncTCPClient; }
		}

		/// <summary>
		/// Kliens kapcsolat jelet mikor zarjuk a kapcsolatot ha nem erkezik adat x ideig.
		/// </summary>
		public TimeSpan ClientConnectionTimeout
		{
			get { return clientConnectionTimeout; }
		}

		/// <summary>
		/// Ellenorzesi gyakorisag a klien kapcsolatok lezarasahoz.
		/// </summary>
		public TimeSpan CheckConnectionClientInterval
		{
			get { return checkConnectionClientInterval; }
			set { checkConnectionClientInterval = value; }
		}

		/// <summary>
		/// Klienskapcsolatok ellenorzesere inditott szal.
		/// </summary>
		public Thread CheckConnectionClientThread
		{
			get { return checkConnectionClientThread; }
		}

		/// <summary>
		/// A kapcsolat inditasahoz hasznalt port.
		/// </summary>
		public int Port
		{
			get { return port; }
		}

		/// <summary>
		/// Jelzi, hogy lezarja-e a klienskapcsolatot ha ures adatot kapunk.
		/// </summary>
		public bool IsCloseClientConnectionOnEmptyRead
		{
			get { return isCloseClientConnectionOnEmptyRead; }
		}
		#endregion Tulajdonsagok

		#region Konstruktor
		/// <summary>
		/// Asztroni szerver inicializalasa alaphelyzetbe.
		/// </summary>
		/// <param name="localAddr">Lokalis cim.</param>
		/// <param name="port">Portra ahova kotheto a szerver</param>
		/// <param name="typeOfAsyncTCPClient">Az AsyncTCPClient tipusa.</param>
		public BaseAsyncTcpServer(IPAddress localAddr, int port, Type typeOfAsyncTCPClient) :
			this(localAddr, port, typeOfAsyncTCPClient, TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(60), false)
		{
		}

		/// <summary>
		/// Asztroni szerver inicializalasa alaphelyzetbe.
		/// </summary>
		/// <param name="localIpAddress">Lokalis cim.</param>
		/// <param name="port">Portra ahova kotheto a szerver.</param>
		/// <param name="typeOfAsyncTCPClient">Az AsyncTCPClient tipusa.</param>
		/// <param name="clientConnectionTimeout">Timout a klienskapcsolatok lezarasahoz ha nem erkezik adat.</param>
		/// <param name="checkConnectionClientInterval">Lezarasi ido elletorzo szal intervalluma.</param>
		/// <param name="isCloseClientConnectionOnEmptyRead">Lezarja-e a klienskapcsolatot ures olvasas eseten.</param>
		public BaseAsyncTcpServer(IPAddress localIpAddress, int port, Type typeOfAsyncTCPClient, TimeSpan clientConnectionTimeout,
			TimeSpan checkConnectionClientInterval, bool isCloseClientConnectionOnEmptyRead)
		{
			//Parameterek ellenorzese
			if (localIpAddress == null)
			{
				throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_IpUndefined);
			}
			// Port 0 is accepted. TcpListener then binds an ephemeral port, but Port still reports
			// 0. TcpListener itself rejects ports above 65535.
			if (port < 0)
			{
				throw new ArgumentException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_PortLessThanZero);
			}
			if (typeOfAsyncTCPClient == null)
			{
				throw new ArgumentException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_TcpCannotBeNull);
			}
			// A zero timeout is allowed. Every client is then closed at the first check after it
			// has gone silent.
			if (clientConnectionTimeout.TotalMilliseconds < 0)
			{
				throw new ArgumentException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_ClientConnectionNull);
			}
			if (checkConnectionClientInterval.TotalMilliseconds < 0)
			{
				throw new ArgumentException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_CheckConnectionLessZerro);
			}

			// This is local time, unlike the UTC timestamps used for the client checks and error
			// logs.
			this.serverStart = DateTime.Now;
			this.clientConnectionTimeout = clientConnectionTimeout;
			this.checkConnectionClientInterval = checkConnectionClientInterval;
			this.typeOfAsyncTCPClient = typeOfAsyncTCPClient;
			this.port = port;
			this.isCloseClientConnectionOnEmptyRead = isCloseClientConnectionOnEmptyRead;

			tcpListener = new TcpListener(localIpAddress, port);
		}
		#endregion Konstruktor

		#region Esemenyek kivaltasa
		/// <summary>
		/// DataReceived esemeny kivaltasa.
		/// </summary>
		/// <param name="connectionClientServerSideArgs">Klienskapcsolat argumentumai.</param>
		protected virtual void OnDataReceived(ClientConnectionServerSideArgs connectionClientServerSideArgs)
		{
			//null-paraneter ellenorzes
			if (connectionClientServerSideArgs == null)
			{
				throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnDataReceived_TcpClientUndefined);
			}

			if (DataReceived != null)
			{
				// Handlers run synchronously on the I/O completion thread, before the reply is
				// built.
				DataReceived(this, connectionClientServerSideArgs);
			}
		}

		/// <summary>
		/// LogMessage esemeny kivaltasa.
		/// </summary>
		/// <param name="logType">Uzenet tipusa.</param>
		/// <param name="e">Exceptionbol vett uzenet.</param>
		protected void OnLogMessage(LogType logType, Exception e)
		{
			OnLogMessage(new LogMessageArgs(logType, e));
		}

		/// <summary>
		/// LogMessage esemeny kivaltasa.
		/// </summary>
		/// <param name="logType">Uzenet tipusa.</param>
		/// <param name="customMessage">Sajat uzenet.</param>
		protected void OnLogMessage(LogType logType, string customMessage)
		{
			OnLogMessage(new LogMessageArgs(logType, customMessage));
		}

		/// <summary>
		/// LogMessage esemeny kivaltasa.
		/// </summary>
		/// <param name="logType">Uzenet tipusa.</param>
		/// <param name="e">Exceptionbol vett uzenet.</param>
		/// <param name="customMessage">Sajat uzenet.</param>
		protected void OnLogMessage(LogType logType, Exception e, string customMessage)
		{
			OnLogMessage(new LogMessageArgs(logType, e, customMessage));
		}

		/// <summary>
		/// LogMessage esemeny kivaltasa.
		/// </summary>
		/// <param name="logType">Uzenet tipusa.</param>
		/// <param name="e">Exceptionbol vett uzenet.</param>
		/// <param name="customMessage">Sajat uzenet.</param>
		/// <param name="customMessageArgs">Sajat uzenet argumentumai.</param>
		protected void OnLogMessage(LogType logType, Exception e, string customMessage, params object[] customMessageArgs)
		{
			OnLogMessage(new LogMessageArgs(logType, e, customMessage, customMessageArgs));
		}

		/// <summary>
		/// LogMessage esemeny kivaltasa.
		/// </summary>
		/// <param name="logMessageArgs">LogMessage argumentumai.</param>
		protected virtual void OnLogMessage(LogMessageArgs logMessageArgs)
		{
			//null-parameter ellenorzes
			if (logMessageArgs == null)
			{
				throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnLogMessage_UndefinedArguments);
			}

			// This is raised on whichever thread logs: I/O callbacks, the checker thread, or the
			// caller of Start and Stop.
			if (LogMessage != null)
			{
				LogMessage(this, logMessageArgs);
			}
		}

		/// <summary>
		/// BeforeCloseClientConnection esemeny kivaltasa.
		/// </summary>
		/// <param name="tcpClient">Klienskapcsolat amely lezarasra szant.</param>
		protected virtual void OnBeforeCloseClientConnection(IAsyncServerSideTcpDisposableClient tcpClient)
		{
			//null-parameter ellenorzes
			if (tcpClient == null)
			{
				throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnBeforeCloseClientConnection_UndefinedArguments);
			}

			if (BeforeCloseClientConnection != null)
			{
				BeforeCloseClientConnection(this, new ClientConnectionServerSideArgs(tcpClient));
			}
		}

		/// <summary>
		/// ClientConnected esemeny kivaltasa.
		/// </summary>
		/// <param name="clientConnectionServerSideArgs">Klienskapcsolat argumentuma.</param>
		protected virtual void OnClientConnected(ClientConnectionServerSideArgs clientConnectionServerSideArgs)
		{
			//null-parameter ellenorzes
			if (clientConnectionServerSideArgs == null)
			{
				throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnClientConnected_UndefinedArguments);
			}

			if (ClientConnected != null)
			{
				ClientConnected(this, clientConnectionServerSideArgs);
			}
		}

		/// <summary>
		/// Fogadott adat feldolgozasa.
		/// </summary>
		/// <param name="client">Klienskapcsolat.</param>
		protected virtual void ReceivedDataProcessing(IAsyncServerSideTcpDisposableClient client)
		{
			//Kuldjuk a valaszt ha nem null
			byte[] data = client.ProcessReceivedData();
			// A null reply means nothing is sent. An empty array still starts a zero-length write.
			if (data != null)
			{
				// The write runs with throwException false, so a failed send is logged and closes
				// the client instead of escaping into ReadCallback.
				Write(client, data, false);
			}
		}
		#endregion Esemenyek kivaltasa

		#region Klienseket ellenorzo szal kezelese
		/// <summary>
		/// Szal methodusa.
		/// </summary>
		private void CheckClientsConnectionThreadMethod()
		{
			//Vegtelen ciklus (belul kilepesi ellenorzessel)
			while (true)
			{
				try
				{
					//Ha a folyamat kilepik, akkor ne fusson a szal
					if (ProcessUtils.IsProcessShuttingDown)
					{
						break;
					}
					
					//Addig ki nem lepunk amig: nincs kilepesi esemeny
					if (ExitEvent == null || ExitEvent.WaitOne(checkConnectionClientInterval, true))
					{
						break;
					}

					//Ha van akkor ellenorzesek
					CheckClientsConnection();
				}
				catch(ThreadInterruptedException e)
				{
					// Dispose interrupts this thread. An interrupt during the wait ends up here
					// and stops the loop.
					OnLogMessage(LogType.Warn, e);
					break;
				}
			}
		}

		/// <summary>
		/// Klienskapcsolatok ellenorzese lezaras vegett.
		/// </summary>
		private void CheckClientsConnection()
		{
			try
			{
				if (ConnectedClients != null)
				{
					lock(syncConnectedClients)
					{
						// Closed clients are collected and removed after the loop, because
						// removing from a List while it is being enumerated throws
						// InvalidOperationException.
						List<IAsyncServerSideTcpDisposableClient> clientsToClose = new List<IAsyncServerSideTcpDisposableClient>();
						foreach (IAsyncServerSideTcpDisposableClient client in ConnectedClients)
						{
							//Letrehozott es eletben levo klienseken
							if (client != null)
							{
                                // LastCommunication is compared with UTC and set from
                                // DateTime.UtcNow. With the defaults (30 s timeout, 60 s
                                // interval), a client last heard at 10:00:00 becomes due at
                                // 10:00:30. It is closed at the first check after that, so it can
                                // stay idle for up to about 90 s.
                                var lastCommunicationPlusClientConnectionTimeout = client.LastCommunication.Add(ClientConnectionTimeout);
                                if (lastCommunicationPlusClientConnectionTimeout < DateTime.UtcNow)
								{
									//Lezarjuk a kapcsolatot
									string logMessage = string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_CheckClientsConnection_ConnectionTerminated, 
										client.IpAddress, DateTime.UtcNow.ToString("dd.MM.yyyy HH:mm:ss"));
									OnLogMessage(LogType.Info, logMessage);

									//Kliens felszabadtasa
									client.Dispose();

									//Kliens eltavolitasa a gyujtolistabol
									clientsToClose.Add(client);
								}
							}
						}
						
						//Lezart kliensek eltavolitasa
						if (clientsToClose.Count > 0)
						{
							foreach (IAsyncServerSideTcpDisposableClient client in clientsToClose)
							{
								ConnectedClients.Remove(client);
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				// Failures in one check are logged and swallowed, so the checker thread keeps
				// running.
				OnLogMessage(LogType.Error, e);
			}
		}
		#endregion Klienseket ellenorzo szal kezelese

		#region Kapcsolatok zarasa
		/// <summary>
		/// Kliens kapcsolat bezarasa.
		/// </summary>
		public void CloseClientConnection(IAsyncServerSideTcpDisposableClient tcpClient)
		{
			try
			{
				//Paraneter ellenorzes
				if (tcpClient != null && ConnectedClients != null)
				{
					lock(syncConnectedClients)
					{
						//Bezaras elotti esemeny
						OnBeforeCloseClientConnection(tcpClient);

						//Klienskapcsolat eltavolitasa
						ConnectedClients.RemoveAll(x => x.Id == tcpClient.Id);

						//Kapcsolat lezarasakor
						string logMessage = string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_CloseClientConnection_ConnectionTerminated, tcpClient.IpAddress, DateTime.UtcNow.ToString("dd.MM.yyyy HH:mm:ss"));
						OnLogMessage(LogType.Info, logMessage);

						//Kliens felszabaditasa
						tcpClient.Dispose();
						tcpClient = null;
					}
				}
			}
			catch (Exception e)
			{
				OnLogMessage(LogType.Error, e);
			}
		}
		#endregion Kapcsolatok zarasa

		#region Serveri muveletek
		/// <summary>
		/// A portfigyelesi methodus inditasa es vegrehajtasa.
		/// </summary>
		public void Start()
		{
			//Alaphelyzetbe allitjuk a kilepesi esemenye hogy ne zavarjon majd be a szerver kilepesenel
			ExitEvent.Reset();

			//IP inditasa
			string message  = string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Start_Starting, TcpListener.LocalEndpoint.ToString());
			OnLogMessage(LogType.Info, message);
			// This throws SocketException if the address and port cannot be bound, and that
			// happens before the checker thread is started.
			TcpListener.Start();
			TcpListener.BeginAcceptTcpClient(new AsyncCallback(AcceptTcpClientCallback), null);
			message  = string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Start_Started, TcpListener.LocalEndpoint.ToString());
			OnLogMessage(LogType.Info, message);

			//Szal inditasa a klienskapcsolatok ellenorzesire
			checkConnectionClientThread = new Thread(CheckClientsConnectionThreadMethod);
			checkConnectionClientThread.Start();
		}

		/// <summary>
		/// A portfigyelesi methodus befejezese es leallitasa.
		/// </summary>
		public void Stop()
		{
			//IP leallitasa
			string message  = string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Stop_Stopping, TcpListener.LocalEndpoint.ToString());
			OnLogMessage(LogType.Info, message);

			//Beallitjuk a kilepesi esemenyt hogy jelezzuk a kilepest a portfigyelesbol
			if (ExitEvent != null)
			{
				// This must come before TcpListener.Stop. The pending accept callback checks this
				// event in its finally block to decide whether to accept again.
				ExitEvent.Set();
			}

			//Port lezarasa
			TcpListener.Stop();

			//Klienskapcsolatok felszabaditasa
			if (ConnectedClients != null)
			{
				lock (syncConnectedClients)
				{
					// Clients closed here are disposed without BeforeCloseClientConnection being
					// raised.
					foreach (IAsyncServerSideTcpDisposableClient client in ConnectedClients)
					{
						if (client != null)
						{
							client.Dispose();
						}
					}
					connectedClients.Clear();
				}
			}

			//Leallitas jelzese
			message  = string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Stop_Stopped, TcpListener.LocalEndpoint.ToString());
			OnLogMessage(LogType.Info, message);
		}
		#endregion Serveri muveletek

		#region Aszinkrono muveletek
		/// <summary>
		/// Adat fogadasanak visszhivasakor hivodo methodus.
		/// </summary>
		/// <param name="result">Aszinkron eredmeny.</param>
		private void ReadCallback(IAsyncResult result)
		{
			IAsyncServerSideTcpDisposableClient client = null;
			try
			{
				//Tcpkliens letrehozasa
				client = result.AsyncState as BaseAsyncServerSideTcpClient;
				if (client != null && client.IsConnected)
				{
					// Befejezzuk a fogadast es visszaadjuk az fogadott bajtokat.
					int receivedLenght = client.NetworkStream.EndRead(result);

					//Ha 0-t kaptunk a kliensoldalon letilt kapcsolatot
					if (IsCloseClientConnectionOnEmptyRead && receivedLenght == 0)
					{
						client.IsClientConnectionToClose();
						CloseClientConnection(client);
					}
					else
					{
                        //Az utolso kommunikacio idopontjanak frissitese
                        client.LastCommunication = DateTime.UtcNow;
						// Handlers read the first ReceivedLenght bytes of ReceivedBuffer. The next
						// BeginRead reuses that buffer, so the event and the processing must
						// finish with the data before the read is re-armed below.
						client.ReceivedLenght    = receivedLenght;
                        
						//Adat erkezesenek esemenye
						OnDataReceived(new ClientConnectionServerSideArgs(client));
						
						//Adat processzalasa
						ReceivedDataProcessing(client);

						//Tovabbi adatok fogadasa
						//(A feldolgozas alatt a kapcsolat megszunhetett, ezert szukseges itt ujra lekerdezni).
						if (client != null && client.IsConnected)
						{
							//Kapcsolat bezarasanak ellenorzese
							if (client.IsClientConnectionToClose())
							{
								CloseClientConnection(client);
							}
							else if (receivedLenght > 0)
							{
								// The next read is issued only after this one's data was handled.
								// Each client therefore has at most one read outstanding, and its
								// data is handled in order. After an empty read (the client closed
								// its side) no read is issued; the timeout check closes the client.
								client.NetworkStream.BeginRead(client.ReceivedBuffer, 0, client.ReceivedBuffer.Length, new AsyncCallback(ReadCallback), client);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// CloseClientConnection ignores null, so a failure before the client was resolved
				// is only logged.
				OnLogMessage(LogType.Error, e, GetTcpClientErrorLog(client, e));
				CloseClientConnection(client);
			}
		}

		/// <summary>
		/// Adat kuldesenek visszhivasakor hivodo methodus.
		/// </summary>
		/// <param name="result">Aszinkron eredmeny.</param>
		private void WriteCallback(IAsyncResult result)
		{
			IAsyncServerSideTcpDisposableClient client = null;
			try
			{
				// Befejezzuk a kuldest	
				client = result.AsyncState as IAsyncServerSideTcpDisposableClient;
				if (client != null && client.IsConnected)
				{
					// Every BeginWrite needs a matching EndWrite. A failure here closes the
					// client.
					client.NetworkStream.EndWrite(result);
				}
			}
			catch (Exception e)
			{
				OnLogMessage(LogType.Error, GetTcpClientErrorLog(client, e));
				CloseClientConnection(client);
			}
		}

		/// <summary>
		/// Kliens kapcsolat fogadasanak visszhivasakor hivodo methodus.
		/// </summary>
		/// <param name="result">Aszinkron eredmeny.</param>
		private void AcceptTcpClientCallback(IAsyncResult result)
		{
			TcpClient tcpClient = null;
			IAsyncServerSideTcpDisposableClient client = null;
			try
			{
				//Kliens fogadasa
				tcpClient = TcpListener.EndAcceptTcpClient(result);
				if (tcpClient != null)
				{
					//Aszinkron kliens letrehozasa
					client = (BaseAsyncServerSideTcpClient) Activator.CreateInstance(TypeOfAsyncTCPClient, tcpClient, new byte[tcpClient.ReceiveBufferSize]);

					//Kliens kapcsolodas
					string logMessage = string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_AcceptTcpClientCallback_ClientConnecting, client.IpAddress);
					OnLogMessage(LogType.Info, logMessage);

					//Kliens hozzaadasa a sajat kollekciojahoz
					if (ConnectedClients != null)
					{
						lock(syncConnectedClients)
						{
							// The client is added before its first read, so the timeout check
							// covers it from the start.
							ConnectedClients.Add(client);
						}
					}

					//Kliens kapcsolodasanak idopontja
					logMessage = string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_AcceptTcpClientCallback_ClientConnected, client.IpAddress);
					OnLogMessage(LogType.Info, logMessage);
					logMessage = string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_AcceptTcpClientCallback_ClientConnectedTo, ConnectedClients.Count, Port);
					OnLogMessage(LogType.Info, logMessage);

					//Adat olvasasanak inditasa
					client.NetworkStream.BeginRead(client.ReceivedBuffer, 0, client.ReceivedBuffer.Length, new AsyncCallback(ReadCallback), client);
					
					//Klienskapcsolat letrejottenek esemenye
					OnClientConnected(new ClientConnectionServerSideArgs(client));
				}
			}
			catch (Exception e)
			{
				OnLogMessage(LogType.Error, e, GetTcpClientErrorLog(client, e));
				CloseClientConnection(client);
			}
			finally 
			{
				//Ha nincs kilepesi esemeny, akkor ujabb klienst fogadunk.
				//Megjegyzes: A BeginAcceptTcpClient method kivetelt ad ha bezarjuk
				//a portot.
				// The field is read, not the ExitEvent property: the property would create a new
				// unset event after Dispose and re-arm the accept on the stopped listener.
				if (TcpListener != null && exitEvent != null && !exitEvent.WaitOne(0))
				{
					TcpListener.BeginAcceptTcpClient(new AsyncCallback(AcceptTcpClientCallback), null);
				}
			}
		}
		#endregion Aszinkrono muveletek

		#region Adatok fogadasa es kuldese
        /// <summary>
        /// Adat kuldese a kliensnek szoveges formaban.
        /// </summary>
        /// <param name="tcpClient">Klienskapcsolat.</param>
        /// <param name="data">Kuldendo szoveg.</param>
        /// <param name="throwException">Ha lekell dobnia a kivetelt.</param>
        public void Write(IAsyncServerSideTcpDisposableClient tcpClient, string data, bool throwException)
		{
			try
			{
                //Paraneter ellenorzes
                if (tcpClient == null)
                {
                    throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Write_TcpClientUndefined);
                }
                if (data == null)
                {
                    throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Write_BufferUndefined);
                }

                // The inner Write gets the same flag. When the flag is false it handles its own
                // failures, so this catch only sees failures from the checks above and from
                // encoding.
                Write(tcpClient, Encoding.GetBytes(data), throwException);
            }
            catch (Exception e)
            {
                // With throwException false, even a null client is only logged.
                // CloseClientConnection then does nothing for null.
                if (!throwException)
                {
                    OnLogMessage(LogType.Error, e, GetTcpClientErrorLog(tcpClient, e));
                    CloseClientConnection(tcpClient);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Adat kuldese a kliensnek.
        /// </summary>
        /// <param name="tcpClient">Klienskapcsolat.</param>
        /// <param name="bytes">Kuldendo tomb.</param>
        /// <param name="throwException">Ha lekell dobnia a kivetelt.</param>
        public void Write(IAsyncServerSideTcpDisposableClient tcpClient, byte[] bytes, bool throwException)
        {
            try
            {
                //Paraneter ellenorzes
                if (tcpClient == null)
                {
                    throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Write_TcpClientUndefined);
                }
                if (bytes == null)
                {
                    throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Write_BufferUndefined);
                }

                // A client that is no longer connected gets nothing, and no exception is thrown
                // even when throwException is true.
                if (tcpClient != null && tcpClient.IsConnected)
                {
                    // Bajtokat kuldunk
                    tcpClient.NetworkStream.BeginWrite(
                        bytes,
                        0,
                        bytes.Length,
                        new AsyncCallback(WriteCallback),
                        tcpClient);
                }
            }
            catch (Exception e)
            {
                if (!throwException)
                {
                    OnLogMessage(LogType.Error, e, GetTcpClientErrorLog(tcpClient, e));
                    CloseClientConnection(tcpClient);
                }
                else
                {
                    throw;
                }
            }
        }
        #endregion Adatok fogadasa es kuldese

        #region Segedfuggvenyek
        /// <summary>
        /// Kapcsolatban hiba lepett fel, leirasban hasznalhato informaciok.
        /// </summary>
        /// <param name="tcpClient">Tcp kapcsolat amelyben hiba volt.</param>
        /// <param name="e">Exception amit kaptunk.</param>
        /// <returns>A hiba leirasa.</returns>
        private string GetTcpClientErrorLog(IAsyncServerSideTcpDisposableClient tcpClient, Exception e)
        {
            StringBuilder sb = new StringBuilder();
            // Failures while building the text are swallowed, so logging inside a catch block
            // never throws. Whatever was built so far is returned.
            try
            {
                if (tcpClient != null)
                {
                    sb.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_ClientIpAddress, 
						tcpClient.IpAddress, Environment.NewLine);
                    // This assumes ConnectionStart is UTC. A start at 10:00:00 read at 10:02:30
                    // gives 150 seconds.
                    sb.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_TotalConnectionLength, 
						DateTime.UtcNow.Subtract(tcpClient.ConnectionStart).TotalSeconds, Environment.NewLine);
					sb.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_LastClientCommunication, 
						DateTime.UtcNow.Subtract(tcpClient.LastCommunication).TotalSeconds, Environment.NewLine);
                }
                sb.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_Error, 
					e.ToString(), Environment.NewLine);
            }
            catch (Exception)
            {
            }
            return sb.ToString();
        }
        #endregion Segedfuggvenyek
    }
}
