/*
 * Finds remote Core machines and removable drives, lists them, and fetches each machine's project,
 * system and core-status details over TCP. A broadcast reply or a stored entry becomes a list item
 * whose Tag holds a RemoteMachineInfo. Each request then runs as a chain of asynchronous steps:
 * Resolve, ResolveCallback, ConnectCallback, ListenForData and ListenForDataCallback, with an int
 * type code carried in each state object choosing the next step. Every exchange first reads a
 * reply starting with "mun" or "nom", which sets Mungle; SendData then sends the request and the
 * answer is read under the matching *_AFTER_MUNGLE code. Partial reads collect in
 * m_MapAddressToResponse under m_MapAddressToResponseLock, and finished answers reach the list
 * through BeginInvoke onto the UI thread.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Checksum;
using MsHtmHstInterop;
using NetFwTypeLib;

namespace OfflineHost
{
    public partial class formMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
    {
        /// <summary>
        /// Completes one UDP receive on the broadcast socket. A reply whose root element has
        /// message "Core here." adds its sender to the list, using the reply's port attribute.
        /// After each completed receive, whether or not the reply parsed, it posts BeginReceiveFrom
        /// again with the same state object, so replies keep being collected until the receive
        /// itself fails.
        /// </summary>
        private void ListenForBroadcastCallback(IAsyncResult ar)
        {
            try
            {

                // get the state object and transfer socket
                BroadcastStateObject objectState = (BroadcastStateObject)ar.AsyncState;
                // The socket in the state object is the one the receive was posted on, and it is
                // reused for the next receive below.
                Socket transferSocket = objectState.m_Socket;

                // complete the BeginReceiveFrom() call we made to start receiving a response
                // from the Core
                EndPoint broadcastRemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
                // Only the first nBytesResponsesReceived bytes of the shared m_ResponseBytes
                // buffer belong to this datagram, so only those bytes are decoded.
                int nBytesResponsesReceived = transferSocket.EndReceiveFrom(ar, ref broadcastRemoteEndPoint);

                // convert the response to a string
                string strResponse = Encoding.ASCII.GetString(objectState.m_ResponseBytes, 0, nBytesResponsesReceived);

                // parse the response
                try
                {

                    XmlDocument xmlDocument = new XmlDocument();
                    // With no resolver, external resources referenced by the reply are not fetched
                    // while it is parsed.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.LoadXml(strResponse);
                    XmlAttributeCollection xmlAttributeCollection = xmlDocument.DocumentElement.Attributes;

                    // A reply without a message attribute makes xmlAttribute null. The exception
                    // that follows lands in the inner catch, so only this datagram is dropped and
                    // listening goes on.
                    XmlAttribute xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("message");
                    string strMessage = xmlAttribute.Value;

                    if (strMessage == "Core here.")
                    {

                        // this is a Core response

                        // get the machine name and core port
                        string broadcastRemoteEndPointString = broadcastRemoteEndPoint.ToString();
                        // For an IPv4 sender the endpoint text is the address, a colon and the
                        // port, so the text before the first colon is the bare address. That
                        // address text is stored as the machine name and later resolved like any
                        // name.
                        string strResponseMachineName = broadcastRemoteEndPointString.Substring(0, broadcastRemoteEndPointString.IndexOf(':'));

                        // The Core port comes from the reply's port attribute, not from the UDP
                        // source port. A missing or non-numeric value throws in Convert.ToInt32
                        // and is logged by the inner catch.
                        xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("port");
                        string strCorePort = xmlAttribute.Value;

                        // look up the project information for this machine and add it to the list
                        AddRemoteMachineToList(strResponseMachineName, Convert.ToInt32(strCorePort), false);

                    }

                }
                catch (Exception exception)
                {
                    Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Invalid broadcast response");
                }

                // look for another response
                broadcastRemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
                // The same state object and buffer are reused, and at most RESPONSE_BUFFER_SIZE
                // bytes are taken per datagram.
                transferSocket.BeginReceiveFrom(objectState.m_ResponseBytes, 0, Define.RESPONSE_BUFFER_SIZE, SocketFlags.None, ref broadcastRemoteEndPoint, new AsyncCallback(ListenForBroadcastCallback), objectState);

            }
            catch (ObjectDisposedException objectDisposedException)
            {

                // Closing the broadcast socket ends the receive loop with an
                // ObjectDisposedException. It is logged only while m_BroadcastSocketReady is set,
                // so a close made after that flag is cleared ends the loop silently.
                lock (m_BroadcastSocketReadyLock)
                {
                    if (m_BroadcastSocketReady)
                    {
                        Helper.LogException(objectDisposedException, Define.LOG_LEVEL.CRITICAL, "Unable to EndReceiveFrom for broadcast");
                    }
                }

            }
            catch (Exception exception)
            {

                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to EndReceiveFrom for broadcast");
            }

        }

        /// <summary>
        /// Builds the request text for a base type code (PROJECTINFO, CORESTATUS, SYSTEMINFO or
        /// RESTART) and encodes it according to Mungle, which the preceding "mun"/"nom" reply has
        /// set. It then starts an asynchronous write on the already connected stream. It does not
        /// read the answer; callers post ListenForData right after. Any other code leaves the
        /// request empty, so a zero-length write is started.
        /// </summary>
        private void SendData(int type, ListViewItem item, NetworkStream networkStream)
        {

            RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)item.Tag;

            try
            {

                // translate the type to a string to send
                string stringRequest = String.Empty;
                switch (type)
                {
                    case NetworkDataType.PROJECTINFO:
                        stringRequest = "<project.info />";
                        break;
                    case NetworkDataType.CORESTATUS:
                        stringRequest = "<core.status />";
                        break;
                    case NetworkDataType.SYSTEMINFO:
                        stringRequest = "<sys.info />";
                        break;
                    case NetworkDataType.RESTART:
                        // For RESTART, UseRemoteStartupUser selects the literal $OFFLINE$ for both
                        // attributes. Otherwise the stored username and password are escaped with
                        // SecurityElement.Escape so quotes and angle brackets cannot break the
                        // single-quoted attributes; for example, a'b is sent as a&apos;b.
                        if (remoteMachineInfo.UseRemoteStartupUser) stringRequest = String.Format("<sys.reboot username='{0}' password='{1}' />", "$OFFLINE$", "$OFFLINE$");
                        else stringRequest = String.Format("<sys.reboot username='{0}' password='{1}' />", System.Security.SecurityElement.Escape(remoteMachineInfo.RemoteUsername), System.Security.SecurityElement.Escape(remoteMachineInfo.RemotePassword));
                        break;
                }

                // figure out if we should mungle
                byte[] byteRequest;
                // GetMungledBytes is used when Mungle is set, and plain UTF-8 otherwise. The
                // answer is decoded by the same rule in ListenForDataCallback.
                if (remoteMachineInfo.Mungle)
                {
                    byteRequest = Helper.GetMungledBytes(stringRequest);
                }
                else
                {
                    byteRequest = Encoding.UTF8.GetBytes(stringRequest);
                }

                // get our state object
                ReadWriteStateObject objectState = new ReadWriteStateObject(networkStream);
                // m_Item lets SendDataCallback find the machine name for its log message.
                objectState.m_Item = item;

                // send the data
                networkStream.BeginWrite(byteRequest, 0, byteRequest.Length, new AsyncCallback(SendDataCallback), objectState);

            }
            catch (Exception exception)
            {

                // HandleError records a core-status failure in m_KillOtherClients; for other codes
                // only the log entry remains.
                HandleError(type);

                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to BeginWrite for " + type + " for " + remoteMachineInfo.MachineName);
            }

        }

        /// <summary>
        /// Finishes the write started by SendData. On failure it runs HandleError with the state's
        /// m_Type and logs; this method leaves the stream open, and the read that ListenForData
        /// posted completes or fails on its own.
        /// </summary>
        private void SendDataCallback(IAsyncResult ar)
        {

            // get the state object and network stream
            ReadWriteStateObject objectState = (ReadWriteStateObject)ar.AsyncState;

            try
            {

                NetworkStream networkStream = objectState.m_NetworkStream;
                networkStream.EndWrite(ar);

            }
            catch (Exception exception)
            {

                HandleError(objectState.m_Type);

                RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)objectState.m_Item.Tag;
                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to EndWrite for project info for " + remoteMachineInfo.MachineName);
            }

        }

        /// <summary>
        /// Prepares to collect one complete answer for an item and posts the first read. A new
        /// Response replaces any pending one under the same RemoteMachineInfo hash code, so at most
        /// one Response per hash code is pending. The state object carries the type code that
        /// ListenForDataCallback switches on once the answer is complete. A failure to start the
        /// read runs HandleError and is logged.
        /// </summary>
        private void ListenForData(int type, ListViewItem item, NetworkStream networkStream)
        {

            RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)item.Tag;

            try
            {

                // make a new response for this machine
                Response response;
                // The map is shared by I/O callback threads, so every access to it goes through
                // m_MapAddressToResponseLock.
                lock (m_MapAddressToResponseLock)
                {

                    response = new Response();

                    // remove the old one, if it exists
                    if (m_MapAddressToResponse.Contains(remoteMachineInfo.GetHashCode()))
                    {
                        m_MapAddressToResponse.Remove(remoteMachineInfo.GetHashCode());
                    }

                    // insert the new one
                    m_MapAddressToResponse.Add(remoteMachineInfo.GetHashCode(), response);
                }

                // get our state object
                ReadWriteStateObject objectState = new ReadWriteStateObject(networkStream);
                objectState.m_Type = type;
                objectState.m_Item = item;

                // listen for data
                networkStream.BeginRead(objectState.m_ResponseBytes, 0, Define.RESPONSE_BUFFER_SIZE, new AsyncCallback(ListenForDataCallback), objectState);

            }
            catch (Exception exception)
            {

                HandleError(type);

                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to BeginRead for " + type + " for " + remoteMachineInfo.MachineName);

            }

        }

        /// <summary>
        /// Handles each completed read. It appends the chunk to the pending Response and posts
        /// another read while the stream still reports buffered data. Otherwise it treats the
        /// answer as complete, removes it from the map and acts on m_Type. *_BEFORE_MUNGLE codes
        /// set Mungle from the reply and send the real request; *_AFTER_MUNGLE codes close the
        /// stream, decode the answer and hand it on. Any exception runs HandleError, closes the
        /// stream and logs.
        /// </summary>
        private void ListenForDataCallback(IAsyncResult ar)
        {

            // get our state object
            ReadWriteStateObject objectState = (ReadWriteStateObject)ar.AsyncState;

            // get the remote machine info
            RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)objectState.m_Item.Tag;

            try
            {

                // When CanRead is false, as after the stream has been closed, the callback does
                // nothing: EndRead is not called and no error is raised.
                if (objectState.m_NetworkStream.CanRead)
                {

                    // get the response
                    Response response;
                    lock (m_MapAddressToResponseLock)
                    {
                        response = m_MapAddressToResponse[remoteMachineInfo.GetHashCode()];
                    }

                    // resize the response
                    if (response.m_Counter > 0) response.m_ResponseBytes = Helper.ResizeByteArray(response.m_ResponseBytes, Define.RESPONSE_BUFFER_SIZE);

                    // copy in the new data
                    int nBytesResponsesReceived = objectState.m_NetworkStream.EndRead(ar);
                    // m_Counter only grows when more data follows, so the resize above runs on the
                    // second and later chunks, each time passing RESPONSE_BUFFER_SIZE to
                    // ResizeByteArray. New bytes go after the m_ResponseBytesCount bytes already
                    // held; chunks of 300 and 120 bytes give a count of 420, and a third chunk
                    // would be copied from offset 420.
                    Array.Copy(objectState.m_ResponseBytes, 0, response.m_ResponseBytes, response.m_ResponseBytesCount, nBytesResponsesReceived);
                    response.m_ResponseBytesCount += nBytesResponsesReceived;

                    // set up to hear more data if we can
                    if (objectState.m_NetworkStream.DataAvailable)
                    {

                        // update the count
                        response.m_Counter++;

                        // save it
                        lock (m_MapAddressToResponseLock)
                        {
                            // The Response is written back under the lock before the next read is
                            // posted, so the next callback finds it under the same hash code.
                            m_MapAddressToResponse[remoteMachineInfo.GetHashCode()] = response;
                        }

                        // hear it
                        ReadWriteStateObject nextObjectState = new ReadWriteStateObject(objectState.m_NetworkStream);
                        nextObjectState.m_Type = objectState.m_Type;
                        nextObjectState.m_Item = objectState.m_Item;
                        objectState.m_NetworkStream.BeginRead(nextObjectState.m_ResponseBytes, 0, Define.RESPONSE_BUFFER_SIZE, new AsyncCallback(ListenForDataCallback), nextObjectState);

                    }
                    else
                    {

                        // we're done so go ahead and remove the response
                        lock (m_MapAddressToResponseLock)
                        {
                            // The finished entry is removed before acting on it. A ListenForData
                            // started in the switch below therefore adds a fresh Response instead
                            // of appending to this one.
                            m_MapAddressToResponse.Remove(remoteMachineInfo.GetHashCode());
                        }

                        switch (objectState.m_Type)
                        {
                            #region getxml.encoding
                            case NetworkDataType.PROJECTINFO_BEFORE_MUNGLE:

                                bool isBad;

                                isBad = false;

                                // This reply is decoded as UTF-8 whatever Mungle held before,
                                // because Mungle is only decided from it; only the first three
                                // characters count.
                                string encodingString = Encoding.UTF8.GetString(response.m_ResponseBytes, 0, response.m_ResponseBytesCount);
                                // Substring throws for a reply shorter than three characters. That
                                // exception reaches the outer catch like any other bad reply.
                                if (encodingString.Substring(0, 3) == "mun")
                                {
                                    remoteMachineInfo.Mungle = true;
                                }
                                else if (encodingString.Substring(0, 3) == "nom")
                                {
                                    remoteMachineInfo.Mungle = false;
                                }
                                else
                                {
                                    // On an unknown prefix the stream is closed here and the
                                    // exception below is thrown. The outer catch then runs
                                    // HandleError, closes the stream again and logs the received
                                    // text.
                                    objectState.m_NetworkStream.Close();

                                    isBad = true;
                                }
                                if (!isBad)
                                {
                                    // The request is written and a read for its answer is posted
                                    // on the same stream. The read uses PROJECTINFO_AFTER_MUNGLE,
                                    // so the next completion takes the branch below.
                                    SendData(NetworkDataType.PROJECTINFO, objectState.m_Item, objectState.m_NetworkStream);
                                    ListenForData(NetworkDataType.PROJECTINFO_AFTER_MUNGLE, objectState.m_Item, objectState.m_NetworkStream);
                                }
                                else
                                {
                                    throw new SystemException(string.Format("Received {0} when expecting mun or nom", encodingString));
                                }

                                break;
                            #endregion
                            #region getxml.projectInfo
                            case NetworkDataType.PROJECTINFO_AFTER_MUNGLE:

                                bool isXml;

                                isXml = false;

                                // The exchange ends with this answer. The stream is closed before
                                // decoding, and because it owns the socket, the connection closes
                                // too.
                                objectState.m_NetworkStream.Close();

                                string projectInfoString;
                                // Decoding follows the Mungle value chosen by the first reply on
                                // this same connection.
                                if (remoteMachineInfo.Mungle)
                                {
                                    projectInfoString = Helper.GetUnmungledString(response.m_ResponseBytes, response.m_ResponseBytesCount);
                                }
                                else
                                {
                                    projectInfoString = Encoding.UTF8.GetString(response.m_ResponseBytes, 0, response.m_ResponseBytesCount);
                                }

                                // An answer equal to exactly one of these three literal texts sets
                                // isXml to true. It is then rejected with an exception instead of
                                // updating the list.
                                if (projectInfoString == "<core.suspend />" || projectInfoString == "<core.resume />" || projectInfoString == "<error/>")
                                {
                                    isXml = true;
                                }

                                if (!isXml)
                                {
                                    AddRemoteMachineProjectInfoToListDelegate addRemoteMachineProjectInfoToListDelegate = new AddRemoteMachineProjectInfoToListDelegate(this.AddRemoteMachineProjectInfoToList);
                                    // BeginInvoke queues AddRemoteMachineProjectInfoToList on the
                                    // UI thread and returns at once, so the list item is only
                                    // changed on that thread.
                                    this.BeginInvoke(addRemoteMachineProjectInfoToListDelegate, new object[] { objectState.m_Item, projectInfoString });
                                }
                                else
                                {
                                    throw new SystemException(string.Format("Received {0} when expecting project info, system info, or core status", projectInfoString));
                                }

                                break;
                            #endregion
                            #region getxml.coreStatus
                            // Uses the same handshake as the project-info case, followed by a
                            // CORESTATUS request whose answer is read under
                            // CORESTATUS_AFTER_MUNGLE.
                            case NetworkDataType.CORESTATUS_BEFORE_MUNGLE:

                                isBad = false;

                                encodingString = Encoding.UTF8.GetString(response.m_ResponseBytes, 0, response.m_ResponseBytesCount);
                                if (encodingString.Substring(0, 3) == "mun")
                                {
                                    remoteMachineInfo.Mungle = true;
                                }
                                else if (encodingString.Substring(0, 3) == "nom")
                                {
                                    remoteMachineInfo.Mungle = false;
                                }
                                else
                                {
                                    objectState.m_NetworkStream.Close();

                                    isBad = true;
                                }
                                if (!isBad)
                                {
                                    SendData(NetworkDataType.CORESTATUS, objectState.m_Item, objectState.m_NetworkStream);
                                    ListenForData(NetworkDataType.CORESTATUS_AFTER_MUNGLE, objectState.m_Item, objectState.m_NetworkStream);
                                }
                                else
                                {
                                    throw new SystemException(string.Format("Received {0} when expecting mun or nom", encodingString));
                                }

                                break;
                            #endregion
                            #region getxml.coreStatus2
                            // Turns the core-status answer into a value for m_KillOtherClients. On
                            // any failure, HandleError in the outer catch sets it to qsError
                            // instead.
                            case NetworkDataType.CORESTATUS_AFTER_MUNGLE:

                                isXml = false;

                                objectState.m_NetworkStream.Close();

                                if (remoteMachineInfo.Mungle)
                                {
                                    projectInfoString = Helper.GetUnmungledString(response.m_ResponseBytes, response.m_ResponseBytesCount);
                                }
                                else
                                {
                                    projectInfoString = Encoding.UTF8.GetString(response.m_ResponseBytes, 0, response.m_ResponseBytesCount);
                                }

                                if (projectInfoString == "<core.suspend />" || projectInfoString == "<core.resume />" || projectInfoString == "<error/>")
                                {
                                    isXml = true;
                                }

                                if (!isXml)
                                {

                                    XmlDocument xmlDocument = new XmlDocument();
                                    xmlDocument.XmlResolver = null;
                                    // LoadXml throws on malformed text, and each lookup below
                                    // yields null for an absent attribute. Either way the outer
                                    // catch is reached and the result becomes qsError.
                                    xmlDocument.LoadXml(projectInfoString);
                                    XmlAttributeCollection xmlAttributeCollection = xmlDocument.DocumentElement.Attributes;

                                    XmlAttribute clientsAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("clients");
                                    XmlAttribute designerClientAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("designerClient");
                                    XmlAttribute runtimeClientsAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("runtimeClients");
                                    XmlAttribute isConnectedAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("isConnected");

                                    // The clients and runtimeClients values are parsed and
                                    // discarded, so both attributes must still be present and
                                    // numeric or the status fails.
                                    Convert.ToInt32(clientsAttribute.Value);
                                    int nDesignerClients = Convert.ToInt32(designerClientAttribute.Value);
                                    Convert.ToInt32(runtimeClientsAttribute.Value);
                                    // Any nonzero integer counts as connected: "1" or "2" gives
                                    // true, and "0" gives false.
                                    bool isConnected = (Convert.ToInt32(isConnectedAttribute.Value) != 0);

                                    // Designer clients come first: with one or more, the user only
                                    // sees an error box and the result is qsFalse. Otherwise a
                                    // connected core prompts Yes/No with No as the default. With
                                    // neither, the result is qsTrue without asking.
                                    if (nDesignerClients > 0)
                                    {
                                        m_KillOtherClients = Types.QuadState.qsFalse;
                                        MessageBoxShow(String.Format(Helper.GetString(Define.STRINGID_DESIGNCLIENTSCONNECTED), objectState.m_Item.Text), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                    }
                                    else if (isConnected)
                                    {
                                        if (MessageBoxShow(String.Format(Helper.GetString(Define.STRINGID_RUNCLIENTSCONNECTED), objectState.m_Item.Text), "Interact Xpress Manager", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                                        {
                                            m_KillOtherClients = Types.QuadState.qsTrue;
                                        }
                                        else
                                        {
                                            m_KillOtherClients = Types.QuadState.qsFalse;
                                        }
                                    }
                                    else
                                    {
                                        m_KillOtherClients = Types.QuadState.qsTrue;
                                    }
                                }
                                else
                                {
                                    throw new SystemException(string.Format("Received {0} when expecting project info, system info, or core status", projectInfoString));
                                }

                                break;
                            #endregion
                            #region getxml.systemInfo
                            // Uses the same handshake as the project-info case, followed by a
                            // SYSTEMINFO request whose answer is read under
                            // SYSTEMINFO_AFTER_MUNGLE.
                            case NetworkDataType.SYSTEMINFO_BEFORE_MUNGLE:

                                isBad = false;

                                encodingString = Encoding.UTF8.GetString(response.m_ResponseBytes, 0, response.m_ResponseBytesCount);
                                if (encodingString.Substring(0, 3) == "mun")
                                {
                                    remoteMachineInfo.Mungle = true;
                                }
                                else if (encodingString.Substring(0, 3) == "nom")
                                {
                                    remoteMachineInfo.Mungle = false;
                                }
                                else
                                {
                                    objectState.m_NetworkStream.Close();

                                    isBad = true;
                                }
                                if (!isBad)
                                {
                                    SendData(NetworkDataType.SYSTEMINFO, objectState.m_Item, objectState.m_NetworkStream);
                                    ListenForData(NetworkDataType.SYSTEMINFO_AFTER_MUNGLE, objectState.m_Item, objectState.m_NetworkStream);
                                }
                                else
                                {
                                    throw new SystemException(string.Format("Received {0} when expecting mun or nom", encodingString));
                                }

                                break;
                            #endregion
                            #region getxml.systemInfo2
                            case NetworkDataType.SYSTEMINFO_AFTER_MUNGLE:

                                isXml = false;

                                objectState.m_NetworkStream.Close();

                                string systemInfoString;
                                if (remoteMachineInfo.Mungle)
                                {
                                    systemInfoString = Helper.GetUnmungledString(response.m_ResponseBytes, response.m_ResponseBytesCount);
                                }
                                else
                                {
                                    systemInfoString = Encoding.UTF8.GetString(response.m_ResponseBytes, 0, response.m_ResponseBytesCount);
                                }

                                if (systemInfoString == "<core.suspend />" || systemInfoString == "<core.resume />" || systemInfoString == "<error/>")
                                {
                                    isXml = true;
                                }

                                if (!isXml)
                                {
                                    AddRemoteMachineSystemInfoToListDelegate addRemoteMachineSystemInfoToListDelegate = new AddRemoteMachineSystemInfoToListDelegate(this.AddRemoteMachineSystemInfoToList);
                                    // After the same three-text rejection check, the decoded
                                    // system info is applied on the UI thread by
                                    // AddRemoteMachineSystemInfoToList.
                                    this.BeginInvoke(addRemoteMachineSystemInfoToListDelegate, new object[] { objectState.m_Item, systemInfoString });
                                }
                                else
                                {
                                    throw new SystemException(string.Format("Received {0} when expecting project info, system info, or core status", systemInfoString));
                                }

                                break;
                            #endregion
                            #region sysrebootx.encoding
                            // Uses the same handshake, followed by the RESTART request that
                            // SendData builds with the username and password attributes.
                            case NetworkDataType.RESTART_BEFORE_MUNGLE:

                                isBad = false;

                                encodingString = Encoding.UTF8.GetString(response.m_ResponseBytes, 0, response.m_ResponseBytesCount);
                                if (encodingString.Substring(0, 3) == "mun")
                                {
                                    remoteMachineInfo.Mungle = true;
                                }
                                else if (encodingString.Substring(0, 3) == "nom")
                                {
                                    remoteMachineInfo.Mungle = false;
                                }
                                else
                                {
                                    objectState.m_NetworkStream.Close();

                                    isBad = true;
                                }
                                if (!isBad)
                                {
                                    SendData(NetworkDataType.RESTART, objectState.m_Item, objectState.m_NetworkStream);
                                    ListenForData(NetworkDataType.RESTART_AFTER_MUNGLE, objectState.m_Item, objectState.m_NetworkStream);
                                }
                                else
                                {
                                    throw new SystemException(string.Format("Received {0} when expecting mun or nom", encodingString));
                                }

                                break;
                            #endregion
                            #region sysreboot.owner
                            // The restart answer is the last message on this connection, so the
                            // stream is closed before the answer is decoded with the Mungle rule.
                            case NetworkDataType.RESTART_AFTER_MUNGLE:

                                isXml = false;

                                objectState.m_NetworkStream.Close();

                                string resultSysRebootOwner;
                                if (remoteMachineInfo.Mungle)
                                {
                                    resultSysRebootOwner = Helper.GetUnmungledString(response.m_ResponseBytes, response.m_ResponseBytesCount);
                                }
                                else
                                {
                                    resultSysRebootOwner = Encoding.UTF8.GetString(response.m_ResponseBytes, 0, response.m_ResponseBytesCount);
                                }

                                if (resultSysRebootOwner == "<core.suspend />" || resultSysRebootOwner == "<core.resume />" || resultSysRebootOwner == "<error/>")
                                {
                                    isXml = true;
                                }

                                if (!isXml)
                                {
                                    RestartMachineHandlerDelegate restartMachineHandlerDelegate = new RestartMachineHandlerDelegate(this.RestartMachineHandler);
                                    // The restart answer goes to RestartMachineHandler on the UI
                                    // thread, together with the item it belongs to.
                                    this.BeginInvoke(restartMachineHandlerDelegate, new object[] { objectState.m_Item, resultSysRebootOwner });
                                }
                                else
                                {
                                    throw new SystemException(string.Format("Received {0} when expecting project info, system info, or core status", resultSysRebootOwner));
                                }

                                break;
                            #endregion
                        }
                    }
                }
            }
            catch (Exception exception)
            {

                // The stream is closed here even when a branch above has already closed it. Only
                // core-status codes leave a trace in m_KillOtherClients.
                HandleError(objectState.m_Type);
                objectState.m_NetworkStream.Close();

                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to EndRead for project info for " + remoteMachineInfo.MachineName);

            }
        }

        /// <summary>
        /// Starts the request chain for an item with an asynchronous DNS lookup of MachineName,
        /// carrying the type code and item to ResolveCallback. A machine name that is already
        /// address text, as broadcast replies give, still goes through BeginGetHostEntry.
        /// </summary>
        private void Resolve(int type, ListViewItem item)
        {

            // get the remote machine info
            RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)item.Tag;

            try
            {

                // start the resolve
                ResolveStateObject objectState = new ResolveStateObject();
                objectState.m_Item = item;
                objectState.m_Type = type;
                Dns.BeginGetHostEntry(remoteMachineInfo.MachineName, new AsyncCallback(ResolveCallback), objectState);

            }
            catch (Exception exception)
            {
                HandleError(type);

                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to BeginResolve for " + remoteMachineInfo.MachineName);
            }
        }

        /// <summary>
        /// Takes the first address the lookup returns and stores it in ipAddress, where
        /// CheckForDuplicates compares it. It then starts a TCP connect to that address on
        /// CorePort, with a socket whose address family matches the address. An empty address list
        /// throws on the index and is handled like a failed lookup.
        /// </summary>
        private void ResolveCallback(IAsyncResult ar)
        {

            // get the state object
            ResolveStateObject objectState = (ResolveStateObject)ar.AsyncState;
            RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)objectState.m_Item.Tag;

            try
            {

                // get the resolved address
                remoteMachineInfo.ipAddress = (Dns.EndGetHostEntry(ar)).AddressList[0];

                // get the hard the machine info
                IPEndPoint ipEndPoint = new IPEndPoint(remoteMachineInfo.ipAddress, remoteMachineInfo.CorePort);

                // create the socket
                Socket socket = new Socket(ipEndPoint.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                // create a state object
                ConnectStateObject connectStateObject = new ConnectStateObject(socket);
                connectStateObject.m_Item = objectState.m_Item;
                connectStateObject.m_Type = objectState.m_Type;

                // start the connect
                socket.BeginConnect(ipEndPoint, new AsyncCallback(ConnectCallback), connectStateObject);

            }
            catch (Exception exception)
            {
                HandleError(objectState.m_Type);

                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to EndResolve for " + objectState.m_Type);
            }

        }

        /// <summary>
        /// Completes the connect, maps the base request type to its *_BEFORE_MUNGLE code, and posts
        /// a read for the remote's first reply; nothing is written before that reply arrives. The
        /// NetworkStream is created with ownership of the socket, so closing the stream later also
        /// closes the socket.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {

            // get the state object
            ConnectStateObject objectState = (ConnectStateObject)ar.AsyncState;

            try
            {

                // get the socket
                Socket socket = objectState.m_Socket;

                // complete the BeginConnect() call we made
                socket.EndConnect(ar);

                // figure out the hearing type we want
                int nextHearingType = -1;
                // A type outside the four base codes leaves nextHearingType at -1, which matches
                // no case in ListenForDataCallback's switch.
                switch (objectState.m_Type)
                {

                    case NetworkDataType.PROJECTINFO:
                        nextHearingType = NetworkDataType.PROJECTINFO_BEFORE_MUNGLE;
                        break;

                    case NetworkDataType.CORESTATUS:
                        nextHearingType = NetworkDataType.CORESTATUS_BEFORE_MUNGLE;
                        break;

                    case NetworkDataType.SYSTEMINFO:
                        nextHearingType = NetworkDataType.SYSTEMINFO_BEFORE_MUNGLE;
                        break;

                    case NetworkDataType.RESTART:
                        nextHearingType = NetworkDataType.RESTART_BEFORE_MUNGLE;
                        break;

                }

                // setup to hear the response
                ListenForData(nextHearingType, objectState.m_Item, new NetworkStream(socket, true));

            }
            catch (Exception exception)
            {

                HandleError(objectState.m_Type);
                // The socket is closed directly here, which also covers failures that happen
                // before a NetworkStream has been created for it.
                objectState.m_Socket.Close();

                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to EndConnect for " + objectState.m_Type);

            }

        }

        /// <summary>
        /// Only the three core-status codes change state here, setting m_KillOtherClients to
        /// qsError. The project-info codes and any other code, such as system info or restart,
        /// leave it unchanged.
        /// </summary>
        private void HandleError(int type)
        {
            switch (type)
            {
                case NetworkDataType.PROJECTINFO:
                case NetworkDataType.PROJECTINFO_BEFORE_MUNGLE:
                case NetworkDataType.PROJECTINFO_AFTER_MUNGLE:
                    break;

                case NetworkDataType.CORESTATUS:
                case NetworkDataType.CORESTATUS_BEFORE_MUNGLE:
                case NetworkDataType.CORESTATUS_AFTER_MUNGLE:
                    m_KillOtherClients = Types.QuadState.qsError;
                    break;
            }
        }

        /// <summary>
        /// Compares the item's resolved address text with every other row. On a match, the row
        /// whose StoredMachine is false is removed, checking the other row first, and the method
        /// returns. When both rows are stored, each CONNECTED icon becomes WARNING, both are set to
        /// tsError, and the scan continues.
        /// </summary>
        private void CheckForDuplicates(ListViewItem item)
        {

            // get the remote machine info
            RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)item.Tag;

            for (int i = 0; i < listViewRemoteProjectList.Items.Count; i++)
            {

                RemoteMachineInfo otherRemoteMachineInfo = (RemoteMachineInfo)listViewRemoteProjectList.Items[i].Tag;

                // Addresses are compared as text. The same machine listed once by name and once by
                // address text therefore matches once both rows have resolved.
                if ((i != item.Index) && (otherRemoteMachineInfo.ipAddress.ToString() == remoteMachineInfo.ipAddress.ToString()))
                {

                    bool isError = true;

                    // Three logic paths are hit when two IT have the same IP address.
                    // If it is machine name and a lookup entry, delete the lookup entry
                    if (!otherRemoteMachineInfo.StoredMachine)
                    {
                        // Removing a row shifts the indexes after it, so the method returns at
                        // once instead of continuing the loop.
                        listViewRemoteProjectList.Items.RemoveAt(i);
                        isError = false;
                        return;
                    }

                    // else if it is a lookup entry and a machine name, delete the lookup entry
                    if (!remoteMachineInfo.StoredMachine)
                    {
                        // Removes the row being checked itself; the loop is left at once for the
                        // same reason.
                        listViewRemoteProjectList.Items.RemoveAt(item.Index);
                        isError = false;
                        return;
                    }

                    // otherwise, its two lookups entries, so they're both errors
                    if (isError)
                    {

                        // Only a CONNECTED icon is downgraded; EDITING and other icons are kept.
                        if (item.ImageIndex == ProjectStatusImageIndex.CONNECTED)
                        {
                            item.ImageIndex = ProjectStatusImageIndex.WARNING;
                        }

                        if (listViewRemoteProjectList.Items[i].ImageIndex == ProjectStatusImageIndex.CONNECTED)
                        {
                            listViewRemoteProjectList.Items[i].ImageIndex = ProjectStatusImageIndex.WARNING;
                        }

                        remoteMachineInfo.Connected = Types.TriState.tsError;
                        otherRemoteMachineInfo.Connected = Types.TriState.tsError;

                    }

                }

            }

        }

        /// <summary>
        /// Creates a row for a machine and immediately starts fetching its project info. Calls from
        /// other threads, such as the broadcast receive callback, are rerun synchronously on the UI
        /// thread through Invoke. The four empty subitems give the RemoteColumnIndex columns
        /// something to index. The empty project text later becomes PreviousProjectName, which
        /// decides whether AddRemoteMachineProjectInfoToList compares project names.
        /// </summary>
        private void AddRemoteMachineToList(string MachineName, int CorePort, bool StoredMachine)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(this.addRemoteMachineToListDelegate, new object[] { MachineName, CorePort, StoredMachine });
                return;
            }

            RemoteMachineInfo remoteMachineInfo = new RemoteMachineInfo();
            remoteMachineInfo.MachineName = MachineName;
            remoteMachineInfo.CorePort = CorePort;
            remoteMachineInfo.StoredMachine = StoredMachine;   // tracks the lookup list, so we can save it

            ListViewItem listViewItem = new ListViewItem(MachineName);
            listViewItem.Tag = remoteMachineInfo;
            listViewItem.SubItems.Add(String.Empty);
            listViewItem.SubItems.Add(String.Empty);
            listViewItem.SubItems.Add(String.Empty);
            listViewItem.SubItems.Add(String.Empty);
            listViewItem.ImageIndex = ProjectStatusImageIndex.DISCONNECTED;

            listViewRemoteProjectList.Items.Add(listViewItem);

            // issue a command to get the project info
            GetProjectInfoFromRemote(listViewItem);
        }

        /// <summary>
        /// Resets the row's columns to the unavailable text and its icon to DISCONNECTED, then
        /// starts the PROJECTINFO chain. The row keeps these values unless a valid answer arrives,
        /// so a machine that cannot be reached shows as unavailable. Calls from other threads are
        /// rerun on the UI thread first.
        /// </summary>
        private void GetProjectInfoFromRemote(ListViewItem item)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(this.getProjectInfoFromRemoteDelegate, new object[] { item });
                return;
            }

            // get the remote machine info
            RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)item.Tag;
            // Captured before the column is overwritten below. For a new row it is the empty text
            // added by AddRemoteMachineToList.
            remoteMachineInfo.PreviousProjectName = item.SubItems[RemoteColumnIndex.PROJECT].Text;

            item.SubItems[RemoteColumnIndex.PROJECT].Text = Helper.GetString(Define.STRINGID_UNAVAILABLE);
            item.SubItems[RemoteColumnIndex.PROJECT_VERSION].Text = Helper.GetString(Define.STRINGID_UNAVAILABLE);
            item.SubItems[RemoteColumnIndex.FIRMWARE_VERSION].Text = Helper.GetString(Define.STRINGID_UNAVAILABLE);
            item.SubItems[RemoteColumnIndex.MODIFIED].Text = Helper.GetString(Define.STRINGID_UNAVAILABLE);
            item.ImageIndex = ProjectStatusImageIndex.DISCONNECTED;

            try
            {

                // resolve the address
                Resolve(NetworkDataType.PROJECTINFO, item);

            }
            catch (Exception exception)
            {

                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to GetProjectInfoFromRemote for " + remoteMachineInfo.MachineName);

            }

        }

        /// <summary>
        /// Starts the SYSTEMINFO chain for a row without touching any control, so no Invoke check
        /// is made here. The answer is applied later by AddRemoteMachineSystemInfoToList.
        /// </summary>
        private void GetSystemInfoFromRemote(ListViewItem item)
        {

            RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)item.Tag;

            try
            {

                // resolve the address
                Resolve(NetworkDataType.SYSTEMINFO, item);

            }
            catch (Exception exception)
            {

                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to GetSystemInfoFromRemote for " + remoteMachineInfo.MachineName);

            }

        }

        /// <summary>
        /// Applies a project-info answer on the UI thread. It checks the reported hostname, fills
        /// the name, version and modified columns, marks the machine connected, chooses between the
        /// EDITING and CONNECTED icons, and then handles duplicates and requests system info. A
        /// parse failure, such as a missing attribute, is logged with the raw answer, and any
        /// columns already filled stay as they are.
        /// </summary>
        private void AddRemoteMachineProjectInfoToList(ListViewItem item, string ProjectInfo)
        {

            RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)item.Tag;

            try
            {

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(ProjectInfo);
                XmlAttributeCollection xmlAttributeCollection = xmlDocument.DocumentElement.Attributes;

                XmlAttribute xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("hostname");
                // An item named core1 accepts hostname CORE1, since case is ignored, and is
                // renamed CORE1. A reply with hostname core2 is discarded and the row stays
                // unavailable. An item whose text contains a dot, such as address text, always
                // takes the reported hostname.
                if ((item.Text.IndexOf('.') == -1) && (String.Compare(item.Text, xmlAttribute.Value, true) != 0))
                {
                    // we only update the hostname from the actual Core if we connected
                    // via a machine name and that machine name is not fully-qualified,
                    // so if we end up here, we're supposed to discard these results
                    return;
                }
                item.Text = xmlAttribute.Value;

                xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("name");
                item.SubItems[RemoteColumnIndex.PROJECT].Text = xmlAttribute.Value;

                XmlAttribute moduleVer1 = (XmlAttribute)xmlAttributeCollection.GetNamedItem("projectVer1");
                XmlAttribute moduleVer2 = (XmlAttribute)xmlAttributeCollection.GetNamedItem("projectVer2");

                // watch for older runtimes that return the version under other attribute names
                if (moduleVer1 == null)
                {
                    // These attribute names are the fallback used when projectVer1 is missing. If
                    // both pairs are absent, Convert below fails on a null attribute and the
                    // answer is logged as invalid.
                    moduleVer1 = (XmlAttribute)xmlAttributeCollection.GetNamedItem("systemVersion");
                    moduleVer2 = (XmlAttribute)xmlAttributeCollection.GetNamedItem("userVersion");
                }

                // Both parts must parse and be zero or more; for example, 3 and 12 show as 3.12. A
                // negative part leaves the version column at the unavailable text.
                if ((Convert.ToInt32(moduleVer1.Value) >= 0) && (Convert.ToInt32(moduleVer2.Value) >= 0))
                {
                    item.SubItems[RemoteColumnIndex.PROJECT_VERSION].Text = moduleVer1.Value + "." + moduleVer2.Value;
                }

                xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("modified");
                // A DateTimeFormatInfo made with the parameterless constructor has the invariant
                // culture's patterns. The column therefore shows month/day/year and 24-hour time,
                // whatever the user's locale.
                DateTimeFormatInfo dateTimeFormatInfo = new DateTimeFormatInfo();
                // Parse uses the current culture. ToLocalTime then converts the result to local
                // time, treating text that carries no zone information as UTC.
                DateTime dateTimeUtc = DateTime.Parse(xmlAttribute.Value);
                DateTime dateTimeLocal = dateTimeUtc.ToLocalTime();
                item.SubItems[RemoteColumnIndex.MODIFIED].Text = dateTimeLocal.ToString(dateTimeFormatInfo.ShortDatePattern + " " + dateTimeFormatInfo.ShortTimePattern);

                remoteMachineInfo.Connected = Types.TriState.tsTrue;

                // The open project is matched against the row text that was just replaced by the
                // reported hostname, so the two must be spelled the same.
                if ((m_CurrentProject.ProjectOpen) && (!m_CurrentProject.Local) && (!m_CurrentProject.Flash) && (m_CurrentProject.MachineName == item.Text))
                {
                    bool projectNameMatches = false;
                    // PreviousProjectName is empty on the first answer for a new row, and only
                    // then must the project name match. On a refresh it holds the earlier column
                    // text, and a match is assumed.
                    if (remoteMachineInfo.PreviousProjectName.Length == 0)
                    {
                        projectNameMatches = (m_CurrentProject.ProjectName == item.SubItems[RemoteColumnIndex.PROJECT].Text);
                    }
                    else
                    {
                        projectNameMatches = true;
                    }

                    if (projectNameMatches)
                    {
                        item.ImageIndex = ProjectStatusImageIndex.EDITING;
                        // m_CurrentProject takes this row's index and the reported project name
                        // before the project UI is refreshed.
                        m_CurrentProject.Index = item.Index;
                        m_CurrentProject.ProjectName = item.SubItems[RemoteColumnIndex.PROJECT].Text;
                        UpdateProjectUI();
                    }
                    else
                    {
                        item.ImageIndex = ProjectStatusImageIndex.CONNECTED;
                    }
                }
                else
                {
                    item.ImageIndex = ProjectStatusImageIndex.CONNECTED;
                }
                // Holds the reported name until the next GetProjectInfoFromRemote reads the column
                // again.
                remoteMachineInfo.PreviousProjectName = item.SubItems[RemoteColumnIndex.PROJECT].Text;

                // crude but very effective
                CheckForDuplicates(item);

                // System info is only requested after a project-info answer has been applied
                // without error, so rows that never answer never get this request.
                GetSystemInfoFromRemote(item);

            }
            catch (Exception exception)
            {

                Helper.LogMessage(Define.LOG_LEVEL.INFO, "AddRemoteMachineProjectInfoToList - Address: " + remoteMachineInfo.MachineName + " ProjectInfo: " + ProjectInfo);
                Helper.LogException(exception, Define.LOG_LEVEL.WARNING, "Invalid project info");

            }
        }

        /// <summary>
        /// Applies a system-info answer on the UI thread. stg sets FreeDiskSpace, and the firmware
        /// and platform fields come from one of two attribute layouts before the firmware column is
        /// written. A missing stg or a non-numeric value stops processing at that point and is
        /// logged; fields set before it keep their new values.
        /// </summary>
        private void AddRemoteMachineSystemInfoToList(ListViewItem item, string SystemInfo)
        {

            RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)item.Tag;

            try
            {

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(SystemInfo);
                XmlAttributeCollection xmlAttributeCollection = xmlDocument.DocumentElement.Attributes;

                XmlAttribute xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("stg");

                remoteMachineInfo.FreeDiskSpace = Convert.ToInt64(xmlAttribute.Value);

                xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("firmwareVersion");
                // With a single firmwareVersion attribute, only the first firmware part comes from
                // the answer. Parts two to four are fixed at 5, 0 and 1000, and PlatformVersion3
                // at 1. platformVersion, hardwareVersion and firmwareBuildNumber fill
                // PlatformVersion1, 2 and 4 when present.
                if (xmlAttribute != null)
                {

                    remoteMachineInfo.FirmwareVersion1 = Convert.ToInt32(xmlAttribute.Value);
                    remoteMachineInfo.FirmwareVersion2 = 5;
                    remoteMachineInfo.FirmwareVersion3 = 0;
                    remoteMachineInfo.FirmwareVersion4 = 1000;

                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("platformVersion");
                    if (xmlAttribute != null) remoteMachineInfo.PlatformVersion1 = Convert.ToInt32(xmlAttribute.Value);

                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("hardwareVersion");
                    if (xmlAttribute != null) remoteMachineInfo.PlatformVersion2 = Convert.ToInt32(xmlAttribute.Value);

                    remoteMachineInfo.PlatformVersion3 = 1;

                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("firmwareBuildNumber");
                    if (xmlAttribute != null) remoteMachineInfo.PlatformVersion4 = Convert.ToInt32(xmlAttribute.Value);

                }
                else
                {

                    // In the other layout each of the eight numbered attributes is optional, and
                    // an absent one leaves the existing field value unchanged.
                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("platformVer1");
                    if (xmlAttribute != null) remoteMachineInfo.PlatformVersion1 = Convert.ToInt32(xmlAttribute.Value);
                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("platformVer2");
                    if (xmlAttribute != null) remoteMachineInfo.PlatformVersion2 = Convert.ToInt32(xmlAttribute.Value);
                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("platformVer3");
                    if (xmlAttribute != null) remoteMachineInfo.PlatformVersion3 = Convert.ToInt32(xmlAttribute.Value);
                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("platformVer4");
                    if (xmlAttribute != null) remoteMachineInfo.PlatformVersion4 = Convert.ToInt32(xmlAttribute.Value);

                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("firmwareVer1");
                    if (xmlAttribute != null) remoteMachineInfo.FirmwareVersion1 = Convert.ToInt32(xmlAttribute.Value);
                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("firmwareVer2");
                    if (xmlAttribute != null) remoteMachineInfo.FirmwareVersion2 = Convert.ToInt32(xmlAttribute.Value);
                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("firmwareVer3");
                    if (xmlAttribute != null) remoteMachineInfo.FirmwareVersion3 = Convert.ToInt32(xmlAttribute.Value);
                    xmlAttribute = (XmlAttribute)xmlAttributeCollection.GetNamedItem("firmwareVer4");
                    if (xmlAttribute != null) remoteMachineInfo.FirmwareVersion4 = Convert.ToInt32(xmlAttribute.Value);

                }

                // The third firmware part is shown only when it is above zero: 2, 6, 3 shows as
                // 2.6.3 and 2, 6, 0 as 2.6. The single-attribute layout sets it to 0, so
                // firmwareVersion 7 shows as 7.5.
                if (remoteMachineInfo.FirmwareVersion3 > 0)
                {
                    item.SubItems[RemoteColumnIndex.FIRMWARE_VERSION].Text = remoteMachineInfo.FirmwareVersion1 + "." + remoteMachineInfo.FirmwareVersion2 + "." + remoteMachineInfo.FirmwareVersion3;
                }
                else
                {
                    item.SubItems[RemoteColumnIndex.FIRMWARE_VERSION].Text = remoteMachineInfo.FirmwareVersion1 + "." + remoteMachineInfo.FirmwareVersion2;
                }

            }
            catch (Exception exception)
            {

                Helper.LogException(exception, Define.LOG_LEVEL.WARNING, "Invalid system info");

            }

        }

        /// <summary>
        /// Rebuilds m_StoredMachines from STORED_MACHINE_FILE. Each Machine element with both a
        /// Name and a CorePort attribute becomes a RemoteMachineInfo marked StoredMachine. The list
        /// is cleared first, so a missing or unreadable file leaves it empty, and an error part-way
        /// keeps the machines read so far. The reader is closed in finally on every path.
        /// </summary>
        private void LoadStoredMachines()
        {

            XmlTextReader xmlTextReader = null;

            try
            {

                m_StoredMachines.Clear();

                xmlTextReader = new XmlTextReader(STORED_MACHINE_FILE);
                xmlTextReader.XmlResolver = null;
                // ReadStartElement throws unless the first content element is Machines, which ends
                // loading with the list empty.
                xmlTextReader.ReadStartElement("Machines");

                while (xmlTextReader.Read())
                {

                    // End tags of a non-empty Machine element have this name too. They carry no
                    // attributes, so the count check skips them.
                    if (xmlTextReader.Name == "Machine")
                    {

                        RemoteMachineInfo remoteMachineInfo = new RemoteMachineInfo();
                        int nAttributes = 0;
                        remoteMachineInfo.StoredMachine = true;

                        // ReadAttributeValue moves onto the attribute's text node so that Value
                        // returns the attribute text.
                        if (xmlTextReader.MoveToAttribute("Name") && xmlTextReader.ReadAttributeValue())
                        {
                            remoteMachineInfo.MachineName = xmlTextReader.Value;
                            nAttributes++;
                        }

                        if (xmlTextReader.MoveToAttribute("CorePort") && xmlTextReader.ReadAttributeValue())
                        {
                            // A non-numeric CorePort throws and ends the whole load, not just this
                            // entry.
                            remoteMachineInfo.CorePort = Convert.ToInt32(xmlTextReader.Value);
                            nAttributes++;
                        }

                        // An entry missing either attribute is skipped without any log entry.
                        if (nAttributes == 2)
                        {
                            m_StoredMachines.Add(remoteMachineInfo);
                        }

                    }

                }

            }
            catch (Exception exception)
            {

                Helper.LogException(exception, Define.LOG_LEVEL.CRITICAL, "Unable to load stored machines");

            }
            finally
            {

                if (xmlTextReader != null) xmlTextReader.Close();

            }

        }

        /// <summary>
        /// Rebuilds the remote project list. It clears the list, re-adds the stored machines (each
        /// starting its own project-info fetch), sends a discovery broadcast, and adds one row per
        /// removable drive that reports a size. Work on listViewRemoteProjectList goes through
        /// Invoke when called off the UI thread, and BeginUpdate and EndUpdate bracket all of it.
        /// </summary>
        private void LoadRemoteProjectList()
        {

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(listViewRemoteProjectList.BeginUpdate));
            }
            else
            {
                listViewRemoteProjectList.BeginUpdate();
            }

            // Start is called with both delegates assigned. Disposal at the end of the using block
            // ends the action before EndUpdate runs.
            using (AtomicAction atomicAction = new AtomicAction())
            {

                atomicAction.EnableAllControls = enableAllControlsDelegate;
                atomicAction.ReinitProgressBar = reinitProgressBarDelegate;

                atomicAction.Start();

                // The progress count is raised by LOAD_REMOTE_LIST, and each of the three
                // IncrementProgressBar calls below advances it.
                IncreaseProgressCount(ProgressSteps.LOAD_REMOTE_LIST);

                if (this.InvokeRequired)
                {
                    // Clearing first means stored machines and broadcast replies are added to an
                    // empty list.
                    this.Invoke((MethodInvoker)(listViewRemoteProjectList.Items.Clear));
                }
                else
                {
                    listViewRemoteProjectList.Items.Clear();
                }

                SetStatusText(Helper.GetString(Define.STRINGID_LOADSTOREDMACHINES));

                // add the machines we have stored (or are associated with an opened project)
                for (int i = 0; i < m_StoredMachines.Count; ++i)
                {

                   RemoteMachineInfo remoteMachineInfo = (RemoteMachineInfo)m_StoredMachines[i];
                   // Passing true marks these rows as stored, so CheckForDuplicates removes a
                   // broadcast-found row rather than one of these.
                   AddRemoteMachineToList(remoteMachineInfo.MachineName, remoteMachineInfo.CorePort, true);

                }

                IncrementProgressBar();
                SetStatusText(Helper.GetString(Define.STRINGID_DISCOVERREMOTEMACHINES));

                // start listening to the broadcast socket
                try
                {

                    // The request text carries the local port that m_BroadcastSocket is bound to.
                    int nBroadcastLocalPort = ((IPEndPoint)m_BroadcastSocket.LocalEndPoint).Port;
                    byte[] byteBroadcastRequest = Encoding.ASCII.GetBytes(string.Format("<broadcast message='Core there?' port='{0}' />", nBroadcastLocalPort));

                    BroadcastStateObject broadcastStateObject = new BroadcastStateObject(m_BroadcastSocket);
                    // A failed send is logged as a warning, and loading continues with the drive
                    // scan.
                    m_BroadcastSocket.BeginSendTo(byteBroadcastRequest, 0, byteBroadcastRequest.Length, SocketFlags.None, m_BroadcastRemoteEndPoint, new AsyncCallback(this.SendBroadcastCallback), broadcastStateObject);
                }
                catch (Exception exception)
                {

                    Helper.LogException(exception, Define.LOG_LEVEL.WARNING, "Unable BeginSendTo for broadcast");

                }

                IncrementProgressBar();
                SetStatusText(Helper.GetString(Define.STRINGID_LOADLOCALSTORAGE));

                // look for flash projects by looking at all the removable drives
                try
                {

                    // The WMI condition DriveType=2 selects removable disks; only Name, Size and
                    // FreeSpace are read from each.
                    ManagementObjectSearcher getLogicalDrives = new ManagementObjectSearcher("SELECT Name, Size, FreeSpace FROM Win32_LogicalDisk WHERE DriveType=2");
                    ManagementObjectCollection logicalDrives = getLogicalDrives.Get();
                    foreach (ManagementObject logicalDrive in logicalDrives)
                    {
                        // Drives whose Size is null or empty get no row.
                        if ((logicalDrive["Size"] != null) && (logicalDrive["Size"].ToString().Length > 0))
                        {
                            ListViewItem newItem = AddProjectToListFlash(logicalDrive["Name"].ToString(), Convert.ToInt64(logicalDrive["FreeSpace"]));
                            // The row is added on the UI thread first, and GetProjectInfoFromFlash
                            // is then called with that new row.
                            GetProjectInfoFromFlash(newItem);
                        }
                    }
                    logicalDrives.Dispose();
                    getLogicalDrives.Dispose();

                }
                catch (Exception exception)
                {

                    Helper.LogException(exception, Define.LOG_LEVEL.WARNING, "Unable to get flash information");

                }

                IncrementProgressBar();

            } // restore states

            // EndUpdate runs after the AtomicAction has been disposed, on the UI thread when
            // needed.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(listViewRemoteProjectList.EndUpdate));
            }
            else
            {
                listViewRemoteProjectList.EndUpdate();
            }

        }

        /// <summary>
        /// Adds a removable-drive row and returns it; off the UI thread the call is rerun through
        /// Invoke and the row it returns is passed back. The drive name gets a trailing backslash,
        /// so E: becomes E:\. FreeDiskSpace stores bytes divided by 1024 with truncation, so
        /// 2,100,000 bytes gives 2050. Unlike remote rows, its four subitems start at the
        /// unavailable text, its icon is REMOVEABLE, and Flash is set to true.
        /// </summary>
        private ListViewItem AddProjectToListFlash(string driveName, long freeSpace)
        {

            if (this.InvokeRequired)
            {
                return (ListViewItem)this.Invoke(this.addProjectToListFlashDelegate, new object[] { driveName, freeSpace });
            }

            if (!driveName.EndsWith("\\"))
            {
                driveName = driveName + "\\";
            }

            ListViewItem listViewItem = new ListViewItem(driveName);
            RemoteMachineInfo remoteMachineInfo = new RemoteMachineInfo();
            remoteMachineInfo.Flash = true;
            remoteMachineInfo.FreeDiskSpace = freeSpace / 1024;
            listViewItem.Tag = remoteMachineInfo;
            listViewItem.SubItems.Add(Helper.GetString(Define.STRINGID_UNAVAILABLE));
            listViewItem.SubItems.Add(Helper.GetString(Define.STRINGID_UNAVAILABLE));
            listViewItem.SubItems.Add(Helper.GetString(Define.STRINGID_UNAVAILABLE));
            listViewItem.SubItems.Add(Helper.GetString(Define.STRINGID_UNAVAILABLE));
            listViewItem.ImageIndex = ProjectStatusImageIndex.REMOVEABLE;

            listViewRemoteProjectList.Items.Add(listViewItem);

            return listViewItem;

        }

    }

}
