/*
 * Tracks whether the device can reach an NTP server and fetches the current UTC date from one. A
 * persistent MonoBehaviour runs three coroutines. One resolves the pool hostnames in turn into
 * IPv6-first address lists, one opens a UDP connect to the current address every few seconds to
 * set the connected flag, and one reports connection changes. query_network_date sends a 48-byte
 * request through a chain of async socket callbacks (connect, send, receive) that run off the main
 * thread and share static state. A main-thread coroutine then waits for the reply, parses its
 * transmit timestamp and raises on_date_set_event. A failure moves on to the next address, then
 * the next hostname.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class NetworkStateManager : MonoBehaviour
{
    private const string MANAGER_OBJECT_NAME = "NetworkStateManager";
    /// <summary>
    /// How long the one-shot timer armed in on_send_complete waits for a reply before on_timeout
    /// fails the attempt.
    /// </summary>
    private const int TIMEOUT = 3000; // milliseconds
    /// <summary>
    /// Length of both the request and the reply buffer; a reply counts as complete only once this
    /// many bytes have been read.
    /// </summary>
    private const int NTP_MESSAGE_SIZE = 48;
    /// <summary>
    /// Applied as both the send and the receive buffer size of each socket.
    /// </summary>
    private const int SOCKET_BUFFER_SIZE = 1024;
    private const int UDP_PORT_NUMBER = 123; // NTP uses UDP port 123

    /// <summary>
    /// Values of NetworkObject.Flag, where 0 means nothing has claimed the attempt yet. Whichever
    /// of on_receive_complete and on_timeout swaps 0 for its own value first acts, and the other
    /// returns without doing anything.
    /// </summary>
    private const int FLAG_RECEIVED = 1;
    private const int FLAG_TIMEOUT = 2;

    /// <summary>
    /// parse_ntp_data reads eight bytes from here: four for whole seconds, then four for the
    /// fraction.
    /// </summary>
    private const byte SERVER_OFFSET = 40; // the NTP server's Transmit Timestamp.

    #region Static Data

    /// <summary>
    /// cycle_to_next_ntp_hostname tries these in order and wraps from the last back to the first;
    /// continuous_dns_query_coroutine walks the same list with its own index.
    /// </summary>
    private static readonly string[] NTP_SERVERS = new[]
    {
        "2.pool.ntp.org",   // most likely pool containing local servers and uses shared backends if not available
        "pool.ntp.org",     // default pool, has active servers in almost all countries.
        "0.pool.ntp.org",   // greater resiliency than the singular pool.ntp.org, load balanced.
        "1.pool.ntp.org",   // greater resiliency than the singular pool.ntp.org, load balanced.
        "3.pool.ntp.org",   // greater resiliency than the singular pool.ntp.org, load balanced.
    };

    // 1 size fits all consts
    private static readonly YieldInstruction CHECK_IS_CONNECTED_CHANGED_POLL_YIELD = new WaitForSeconds(1.0f);
    /// <summary>
    /// Once any lookup has succeeded, one hostname is re-resolved every 600 seconds; before that,
    /// one every 10 seconds.
    /// </summary>
    private static readonly YieldInstruction DNS_QUERY_POLL_YIELD = new WaitForSeconds(600);
    private static readonly YieldInstruction DNS_QUERY_UNINITIALIZED_POLL_YIELD = new WaitForSeconds(10);
    /// <summary>
    /// Connection tests are spaced 10 seconds apart once an address list exists; until then the
    /// test coroutine rechecks readiness every second.
    /// </summary>
    private static readonly YieldInstruction CONNECTION_TEST_POLL_YIELD = new WaitForSeconds(10f);
    private static readonly YieldInstruction CONNECTION_TEST_UNINITIALIZED_POLL_YIELD = new WaitForSeconds(1.0f);
    /// <summary>
    /// Interval at which poll_data_coroutine checks whether a reply has arrived.
    /// </summary>
    private static readonly YieldInstruction NTP_DATA_POLL_YIELD = new WaitForSeconds(0.5f);

    #endregion

    /// <summary>
    /// State of one socket attempt, handed as the async state through the connect, send, receive
    /// and timeout callbacks. Data is the reply buffer, Flag is the claim field, and IsConnectTest
    /// makes on_connect_complete close the socket right after connecting instead of sending a
    /// request.
    /// </summary>
    public class NetworkObject
    {
        public Socket Socket;
        public byte[] Data;
        public int Flag;
        public bool IsConnectTest;
    }

    /// <summary>
    /// Raised on the main thread, by poll_data_coroutine with the parsed UTC date and by
    /// query_network_date with the cached date when a new query can't start.
    /// </summary>
    public static event Action<DateTime> on_date_set_event = null;

    private static NetworkStateManager s_instance = null;
    private static Timer s_timer;

    /// <summary>
    /// Set by on_receive_complete on a socket thread once a full reply is in. poll_data_coroutine
    /// on the main thread waits for it to become non-null, and parse_ntp_data clears it.
    /// </summary>
    private static byte[] s_ntp_data = null;
    /// <summary>
    /// Last parsed date; default(DateTime) means no date has been received yet.
    /// </summary>
    private static DateTime s_network_date = new DateTime();
    private Action<bool> on_connected_event;

    /// <summary>
    /// Hostname whose address list connect_async and retry use; kept in step with
    /// s_current_ntp_hostname_index.
    /// </summary>
    private static string s_current_ntp_hostname = string.Empty;

    private static int s_current_ntp_hostname_index = 0;
    /// <summary>
    /// Position in the current hostname's address list; reset to 0 whenever the hostname changes.
    /// </summary>
    private static int s_current_ip_address_index = 0;
    /// <summary>
    /// Failed attempts against the current hostname; retry moves on to the next hostname once this
    /// reaches the length of its address list.
    /// </summary>
    private static int s_failures = 0;

    /// <summary>
    /// Set before each connect_async and cleared by stop(), so one test or date query runs at a
    /// time; query_network_date won't start while it is set.
    /// </summary>
    private static bool s_connection_test_in_progress = false;
    private static bool s_dns_query_in_progress = false;
    /// <summary>
    /// Written from socket callbacks. s_previously_connected holds the value last reported, so
    /// check_is_connected_changed fires only on a change.
    /// </summary>
    private static bool s_currently_connected = false;
    private static bool s_previously_connected = false;

    public delegate void NetworkTypeChangedAction(DeviceUtilities.NetworkType from, DeviceUtilities.NetworkType to);
    private static DeviceUtilities.NetworkType s_network_type = DeviceUtilities.NetworkType.Invalid;
    private NetworkTypeChangedAction on_network_type_changed_event;

    /// <summary>
    /// Set by the first DNS reply that has addresses; the connection test coroutine does nothing
    /// until then.
    /// </summary>
    private static bool s_ever_queried_dns_successfully = false;
    /// <summary>
    /// Guards s_hostname_to_address_mapping, which DNS callbacks, socket callbacks and coroutines
    /// touch from different threads.
    /// </summary>
    private static object s_address_mapping_lock_object = new object();
    // s_hostname_to_address_mapping: Don't cycle ntp hostnames in this order - it's sorted to always prefer IPv6 over IPv4.
    private static Dictionary<string, List<IPAddress>> s_hostname_to_address_mapping = new Dictionary<string, List<IPAddress>>();

    /// <summary>
    /// Returns the cached manager, or else finds one in the scene, or else creates a GameObject
    /// carrying one, and keeps it across scene loads. Subscribing to either event, or calling
    /// query_network_date, creates the manager this way; its Start then launches the polling
    /// coroutines.
    /// </summary>
    private static NetworkStateManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<NetworkStateManager>();
                if (s_instance == null)
                {
                    GameObject manager = new GameObject(MANAGER_OBJECT_NAME);
                    s_instance = manager.AddComponent<NetworkStateManager>();
                }

                DontDestroyOnLoad(s_instance.gameObject);
            }

            return s_instance;
        }
    }

    public static bool isConnected
    {
        get
        {
            return s_currently_connected;
        }
    }

    /// <summary>
    /// Adding a handler creates the manager if needed. Removing is skipped when no manager exists,
    /// so removal never creates one.
    /// </summary>
    public static event Action<bool> OnConnectedEvent
    {
        add
        {
            Instance.on_connected_event += value;
        }
        remove
        {
            if (s_instance != null)
            {
                s_instance.on_connected_event -= value;
            }
        }
    }

    /// <summary>
    /// Invalid while disconnected; otherwise the type last seen by check_network_type_changed.
    /// </summary>
    public static DeviceUtilities.NetworkType NetworkType
    {
        get { return s_network_type; }
    }

    public static event NetworkTypeChangedAction OnNetworkTypeChangedEvent
    {
        add
        {
            Instance.on_network_type_changed_event += value;
        }
        remove
        {
            if (s_instance != null)
            {
                s_instance.on_network_type_changed_event -= value;
            }
        }
    }

    // In the Editor: 
    // First:  "NetworkStateManager.debug_disconnect();"
    // Second: "NetworkStateManager.query_network_date();" when ready.

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_disconnect()
    {
        // The flag is cleared without raising the event, so the next check_is_connected_changed
        // reports the drop. stop() also lets the test coroutine start a fresh test on its next
        // pass.
        s_currently_connected = false;
        stop();
    }

    private void Start()
    {
        // A duplicate manager removes only this component and leaves its GameObject in place.
        if (s_instance != null && s_instance != this)
        {
            Destroy(this);
        }
        else
        {
            // Connection attempts begin with the first pool hostname, matching the initial
            // s_current_ntp_hostname_index of 0.
            s_current_ntp_hostname = NTP_SERVERS[0];

            StartCoroutine(continuous_check_is_connected_changed_coroutine());

            StartCoroutine(continuous_dns_query_coroutine());
            StartCoroutine(continuous_connection_test_coroutine());
            
            // On resume, any connection change is reported at once instead of on the next poll.
            SessionManager.OnApplicationResumeEvent += application_resume_event_listener;
        }
    }

    private void check_is_connected_changed()
    {
        // The baseline below is updated even when no handler is attached, so a later subscriber
        // hears only later changes.
        if (on_connected_event != null && s_previously_connected != s_currently_connected)
        {
            on_connected_event(s_currently_connected);
        }
        s_previously_connected = s_currently_connected;
    }

    private IEnumerator continuous_check_is_connected_changed_coroutine()
    {
        while (true)
        {
            yield return CHECK_IS_CONNECTED_CHANGED_POLL_YIELD;
            check_is_connected_changed();
        }
    }

    private void check_network_type_changed()
    {
        // Disconnected always counts as Invalid, so losing the connection is reported as a change
        // from the last type to Invalid.
        DeviceUtilities.NetworkType current_network_type = DeviceUtilities.NetworkType.Invalid;
        if (s_currently_connected)
        {
            current_network_type = DeviceUtilities.get_current_network_type();
        }
        if (current_network_type != s_network_type)
        {
            if (on_network_type_changed_event != null)
            {
                on_network_type_changed_event(s_network_type, current_network_type);
            }
            s_network_type = current_network_type;
        }
    }

    private IEnumerator continuous_dns_query_coroutine()
    {
        // Kept apart from s_current_ntp_hostname_index. Each pass resolves the next hostname; with
        // five servers, index 4 wraps back to 0.
        int hostname_index = 0;
        while (true)
        {
            // Skips this pass while the previous lookup's callback hasn't run yet.
            if (!s_dns_query_in_progress)
            {
                s_dns_query_in_progress = true;
                query_dns_for_ip_addresses(NTP_SERVERS[hostname_index]);
                hostname_index = wrap(hostname_index + 1, 0, NTP_SERVERS.Length - 1);
            }
            if (s_ever_queried_dns_successfully) { yield return DNS_QUERY_POLL_YIELD; } // poll dns periodically
            else { yield return DNS_QUERY_UNINITIALIZED_POLL_YIELD; } // poll fast until we initialize dns
        }
    }

    private IEnumerator continuous_connection_test_coroutine()
    {
        while (true)
        {
            // waiting until there's something to actually connect to.
            if (!s_ever_queried_dns_successfully)
            {
                yield return CONNECTION_TEST_UNINITIALIZED_POLL_YIELD;
                continue;
            }
            
            // A test still running after the 10-second wait isn't restarted. stop() clears the
            // flag on success, on timeout or after the last failure.
            if (!s_connection_test_in_progress)
            {
                // this might leak 1 socket. It's difficult to close it on shutdown since it's a separate coroutine.
                s_failures = 0;
                s_connection_test_in_progress = true;
                // A connect-only test: on success the socket is closed right away and
                // s_currently_connected takes its Connected value.
                connect_async(true);
            }

            yield return CONNECTION_TEST_POLL_YIELD;

            // Reports the result of the test started before this wait.
            check_is_connected_changed();
            check_network_type_changed();
            
        }
    }

    private void application_resume_event_listener(bool should_start_new_session)
    {
        check_is_connected_changed();
    }

    /// <summary>
    /// Ends the current attempt by cancelling any reply timer and allowing the next test or query
    /// to start.
    /// </summary>
    public static void stop()
    {
        dispose_timer();
        s_connection_test_in_progress = false;
    }

    public static void query_network_date()
    {
        Debug.Log("NetworkStateManager: Querying date from NTP server...");
        // With no connection, or a test or query already running, no request is sent; a previously
        // received date is re-sent to listeners instead.
        if (!isConnected || s_connection_test_in_progress)
        {
            Debug.Log(string.Format("NetworkStateManager: {0} ", isConnected ? "Request already in progress!" : "Cannot contact server without network access."));
            if (s_network_date != default(DateTime))
            {
                Debug.Log(string.Format("NetworkStateManager: Returning last received date of: {0} {1} ", s_network_date.ToLongDateString(), s_network_date.ToLongTimeString()));
                if (on_date_set_event != null)
                {
                    on_date_set_event.Invoke(s_network_date);
                }
            }
            return;
        }
        // Cleared so that poll_data_coroutine waits for this query's reply and not an earlier one.
        s_ntp_data = null;
        s_failures = 0;
        // TCP is connection-oriented. Unless you are going to send multiple messages, there's no reason to use TCP.
        s_connection_test_in_progress = true;
        connect_async();
        // Runs on the main thread, where on_date_set_event listeners are invoked; it polls until
        // s_ntp_data is set.
        Instance.StartCoroutine(poll_data_coroutine());
    }

    private static void query_dns_for_ip_addresses(string hostname)
    {
        lock (s_address_mapping_lock_object)
        {
            // An empty entry is created first, so on_dns_query_complete finds one and
            // connect_async sees the hostname with no addresses until a reply arrives.
            if (!s_hostname_to_address_mapping.ContainsKey(hostname))
            {
                s_hostname_to_address_mapping[hostname] = new List<IPAddress>();
            }
        }

        try
        {
            // query dns to possibly get an updated list of ip addresses to test.
            // important for pool-based servers, each of which usually point to dozens of active ntp servers.
            Dns.BeginGetHostAddresses(hostname, on_dns_query_complete, hostname);
        }
        catch (Exception e) { Debug.Log("NetworkStateManager: query_dns_for_ip_addresses: Exception encountered: " + e); }
    }

    /// <summary>
    /// Runs on a thread-pool thread, with the hostname passed as the async state. An empty result
    /// keeps the hostname's previous list, and a non-empty one replaces it.
    /// </summary>
    private static void on_dns_query_complete(IAsyncResult async_result)
    {
        string hostname = async_result.AsyncState as string;
        try
        {
            lock (s_address_mapping_lock_object)
            {
                List<IPAddress> address_list;
                if (!s_hostname_to_address_mapping.TryGetValue(hostname, out address_list))
                {
                    Debug.LogError(string.Format("NetworkStateManager: on_dns_query_complete: Dictionary doesn't contain an entry for '{0}', this shouldn't be possible!", hostname));
                    s_dns_query_in_progress = false;
                    return;
                }

                // A failed lookup throws here; the catch logs it and the list keeps its old
                // contents.
                IPAddress[] ip_addresses = Dns.EndGetHostAddresses(async_result);
                if (ip_addresses.Length == 0)
                {
                    Debug.Log(string.Format("NetworkStateManager: on_dns_query_complete: Hostname: {0}, 0 IP addresses returned", hostname));
                    s_dns_query_in_progress = false;
                    return;
                }

                address_list.Clear();
                address_list.AddRange(ip_addresses);

                // prefer ipv6 addresses so that the app doesn't waste time failing ipv4, and to somewhat take advantage of ipv6 potentially saving battery.
                address_list.Sort((x, y) =>
                {
                    // Puts every IPv6 address before any IPv4 one and treats same-family pairs as
                    // equal. List.Sort is not stable, so the order within a family may change; [v4
                    // A, v6 B, v4 C] puts B first, then A and C in either order.
                    if (x.AddressFamily == y.AddressFamily) { return 0; }
                    if (x.AddressFamily == AddressFamily.InterNetworkV6) { return -1; } // sort IPv6 to the front.
                    return 1;
                });
            }
            // Set after any lookup that returned addresses, whichever hostname it was, and this
            // lets the connection test coroutine begin.
            s_ever_queried_dns_successfully = true;
        }
        catch (Exception e) { Debug.Log("NetworkStateManager: on_dns_query_complete: Exception encountered: " + e); }

        // Cleared after success, an empty result or an exception alike, so the next pass can query
        // again.
        s_dns_query_in_progress = false;
    }

    /// <summary>
    /// Takes the address at s_current_ip_address_index for the current hostname and starts an async
    /// UDP connect. With no entry, no addresses or an index past the end, it moves to the next
    /// hostname and returns without a socket; the next test or query then tries that hostname.
    /// </summary>
    private static void connect_async(bool is_connect_test = false)
    {
        IPAddress ip_address = null;

        lock (s_address_mapping_lock_object)
        {
            List<IPAddress> address_list;
            if (!s_hostname_to_address_mapping.TryGetValue(s_current_ntp_hostname, out address_list))
            {
                // this shouldn't usually happen. We control both the dictionary and the array of hostnames.
                // continuous_dns_query_coroutine() initializes the dictionary before testing, and we don't touch it up here.
                cycle_to_next_ntp_hostname();
                s_connection_test_in_progress = false;
                return;
            }

            // An index past the end can occur when a DNS refresh replaced the list with a shorter
            // one.
            if (address_list == null || address_list.Count == 0 || !address_list.is_index_valid(s_current_ip_address_index))
            {
                // Access to query for dns is blocked, or no valid addresses for the current address, move on to the next hostname list.
                cycle_to_next_ntp_hostname();
                s_connection_test_in_progress = false;
                return;
            }

            // The address is copied out under the lock so that socket work happens without holding
            // it.
            ip_address = address_list[s_current_ip_address_index];
        }

        try
        {
            NetworkObject network_object = new NetworkObject();
            network_object.IsConnectTest = is_connect_test;
            network_object.Data = new byte[NTP_MESSAGE_SIZE];

            if (ip_address.AddressFamily != AddressFamily.InterNetworkV6 && ip_address.AddressFamily != AddressFamily.InterNetwork)
            {
                // crash early: this shouldn't ever happen.
                Debug.LogError(string.Format("NetworkStateManager: IP address is neither IPv6 nor IPv4 - this shouldn't be possible! Hostname {0}, Address: {1}, AddressFamily: {2}", s_current_ntp_hostname, ip_address, ip_address.AddressFamily));
                on_failure();
                retry();
                return;
            }

            // For UDP, connecting sends no packet; it only sets the remote endpoint used by the
            // later send and receive.
            network_object.Socket = new Socket(ip_address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            network_object.Socket.SendBufferSize = SOCKET_BUFFER_SIZE;
            network_object.Socket.BeginConnect(ip_address, UDP_PORT_NUMBER, on_connect_complete, network_object);
        }
        catch (Exception e) { on_socket_exception(e); }
    }

    /// <summary>
    /// Runs on a socket thread.
    /// </summary>
    private static void on_connect_complete(IAsyncResult async_result)
    {
        try
        {
            NetworkObject network_object = async_result.AsyncState as NetworkObject;

            network_object.Socket.ReceiveBufferSize = SOCKET_BUFFER_SIZE;
            network_object.Socket.EndConnect(async_result);

            // Every completed connect updates the connection flag, for tests and date queries
            // alike.
            s_currently_connected = network_object.Socket.Connected;

            if (network_object.IsConnectTest)
            {
                close_socket(network_object);
                stop();
                return;
            }

            // construct the NTP request for the date.
            byte[] send_data = new byte[NTP_MESSAGE_SIZE];
            send_data[0] = 27; // NTP Request header, in binary 00 011 011 for Li = 0, Vn = 3, Mode = 3
            network_object.Socket.BeginSend(send_data, 0, NTP_MESSAGE_SIZE, SocketFlags.None, on_send_complete, network_object);
        }
        catch (Exception e) { on_socket_exception(e); }
    }

    /// <summary>
    /// Starts the receive into network_object.Data. If the receive didn't finish at once, it arms a
    /// timer that fires after TIMEOUT; any earlier timer is disposed first, so only one exists.
    /// </summary>
    private static void on_send_complete(IAsyncResult async_result)
    {
        try
        {
            NetworkObject network_object = async_result.AsyncState as NetworkObject;
            
            async_result = network_object.Socket.BeginReceive(network_object.Data, 0, NTP_MESSAGE_SIZE, SocketFlags.None, on_receive_complete, network_object);

            if (!async_result.IsCompleted)
            {
                dispose_timer();
                // A period of Timeout.Infinite makes the timer fire once.
                s_timer = new Timer(on_timeout, network_object, TIMEOUT, Timeout.Infinite);
            }
        }
        catch (Exception e) { on_socket_exception(e); }
    }

    /// <summary>
    /// Completes a receive. A datagram shorter than 48 bytes triggers another receive into the rest
    /// of the buffer; for example, 20 bytes read leaves offsets 20 to 47 for the next call.
    /// </summary>
    private static void on_receive_complete(IAsyncResult async_result)
    {
        try
        {
            NetworkObject network_object = async_result.AsyncState as NetworkObject;
            // Claims the attempt. If the timeout already claimed it, this late reply is dropped.
            // On a partial read the flag is reset to 0 before the follow-up receive, so the
            // follow-up callback or the timeout can claim it again.
            if (Interlocked.CompareExchange(ref network_object.Flag, FLAG_RECEIVED, 0) != 0)
            {
                return;
            }
            int receive_count = network_object.Socket.EndReceive(async_result);
            if (receive_count < NTP_MESSAGE_SIZE)
            {
                Interlocked.Exchange(ref network_object.Flag, 0);
                network_object.Socket.BeginReceive(network_object.Data, receive_count, NTP_MESSAGE_SIZE - receive_count, SocketFlags.None, on_receive_complete, network_object);
            }
            else
            {
                // Publishes the buffer for poll_data_coroutine; stop() then lets the next test or
                // query start.
                s_ntp_data = network_object.Data;
                network_object.Socket.Shutdown(SocketShutdown.Both);
                network_object.Socket.Close();
                stop();
            }
        }
        catch (Exception e) { on_socket_exception(e); }
    }

    /// <summary>
    /// on_failure gets no NetworkObject here, so it only counts the failure. Network unreachable
    /// ends the attempt and marks the device offline; any other error goes on to retry.
    /// </summary>
    private static void on_socket_exception(Exception e)
    {
        on_failure();

        // 10051 == Network Unreachable. This occurs in the editor when Windows learns of the loss of connection
        // before DNS query picks up the change - it isn't expected to happen on the device.
        if (!(e is SocketException) || (int)(e as SocketException).SocketErrorCode != 10051)
        {
            Debug.Log("NetworkStateManager: on_socket_exception: " + e);
            retry();
        }
        else
        {
            Debug.Log("NetworkStateManager: Network is unreachable");
            s_currently_connected = false;
            stop();
        }
    }

    /// <summary>
    /// Tries the next address of the current hostname while failures are fewer than its address
    /// count, and otherwise moves to the next hostname and ends the attempt. With 3 addresses:
    /// index 0 fails (failures 1) and goes to index 1, that fails (2) and goes to index 2, that
    /// fails (3) and goes to the next hostname.
    /// </summary>
    private static void retry()
    {
        int address_list_count = 0;
        lock (s_address_mapping_lock_object)
        {
            List<IPAddress> address_list;
            if (s_hostname_to_address_mapping.TryGetValue(s_current_ntp_hostname, out address_list))
            {
                address_list_count = address_list.Count;
            }
        }

        if (s_failures < address_list_count)
        {
            // With 3 addresses, index 2 plus 1 wraps to 0, so a start in mid-list still reaches
            // each address.
            s_current_ip_address_index = wrap(s_current_ip_address_index + 1, 0, address_list_count - 1);
            connect_async();
        }
        else
        {
            cycle_to_next_ntp_hostname();
            stop();
        }
    }

    /// <summary>
    /// The address index and failure count are reset as well, so the new hostname starts from its
    /// first address.
    /// </summary>
    private static void cycle_to_next_ntp_hostname()
    {
        s_current_ntp_hostname_index = wrap(s_current_ntp_hostname_index + 1, 0, NTP_SERVERS.Length - 1);
        s_current_ntp_hostname = NTP_SERVERS[s_current_ntp_hostname_index];
        s_current_ip_address_index = 0;
        s_failures = 0;
    }

    /// <summary>
    /// Runs on a timer thread and acts only if no receive has claimed the attempt. It then closes
    /// the socket, counts a failure and ends the attempt without retrying.
    /// </summary>
    private static void on_timeout(object obj)
    {
        NetworkObject network_object = obj as NetworkObject;
        if (Interlocked.CompareExchange(ref network_object.Flag, FLAG_TIMEOUT, 0) != 0)
        {
            return;
        }
        dispose_timer();
        on_failure(network_object);
        stop();
    }

    /// <summary>
    /// Counts one failure toward retry's limit and closes the socket when one is given.
    /// </summary>
    private static void on_failure(NetworkObject network_object = null)
    {
        s_failures++;
        close_socket(network_object);
    }

    /// <summary>
    /// Shutdown applies only to a connected socket; Close runs either way, and any exception is
    /// logged.
    /// </summary>
    private static void close_socket(NetworkObject network_object)
    {
        if (network_object == null || network_object.Socket == null)
        {
            return;
        }

        try
        {
            if (network_object.Socket.Connected)
            {
                network_object.Socket.Shutdown(SocketShutdown.Both);
            }
            network_object.Socket.Close();
        }
        catch (Exception e) { Debug.Log("NetworkStateManager: close_socket: " + e); }
    }

    /// <summary>
    /// Reached from the main thread and from socket and timer threads through stop().
    /// </summary>
    private static void dispose_timer()
    {
        if (s_timer != null)
        {
            s_timer.Dispose();
            s_timer = null;
        }
    }

    /// <summary>
    /// Waits on the main thread for a socket thread to publish s_ntp_data, then parses it and
    /// raises on_date_set_event. If parsing rejects the data, the previous date is raised.
    /// </summary>
    private static IEnumerator poll_data_coroutine()
    {
        while (s_ntp_data == null)
        {
            yield return NTP_DATA_POLL_YIELD;
        }

        parse_ntp_data();

        if (on_date_set_event != null)
        {
            on_date_set_event(s_network_date);
        }
    }

    private static void parse_ntp_data()
    {
        // An all-zero reply yields no date, and s_network_date keeps its previous value.
        bool is_empty = true;
        for (int i = 0; i < NTP_MESSAGE_SIZE; i++)
        {
            if (s_ntp_data[i] != 0)
            {
                is_empty = false;
                break;
            }
        }

        if (is_empty)
        {
            Debug.Log("NetworkStateManager: s_ntp_data is empty!");
            return;
        }

        // The timestamp is the time: date expressed in seconds since January 1, 1900 (big endian encoded)
        ulong intpart = (unchecked((ulong)s_ntp_data[SERVER_OFFSET + 0] << 24 |
                        (ulong)s_ntp_data[SERVER_OFFSET + 1] << 16 |
                        (ulong)s_ntp_data[SERVER_OFFSET + 2] << 8 |
                        (ulong)s_ntp_data[SERVER_OFFSET + 3]));

        // The next four bytes are the fraction of a second, in units of 1/2^32.
        ulong fractpart = (unchecked((ulong)s_ntp_data[SERVER_OFFSET + 4] << 24 |
                        (ulong)s_ntp_data[SERVER_OFFSET + 5] << 16 |
                        (ulong)s_ntp_data[SERVER_OFFSET + 6] << 8 |
                        (ulong)s_ntp_data[SERVER_OFFSET + 7]));

        // Converts to milliseconds with integer math: seconds times 1000, plus the fraction times
        // 1000 divided by 2^32. For example, intpart 2 and fractpart 0x80000000 give 2000 + 500 =
        // 2500 ms.
        ulong milliseconds = (intpart * 1000u) + ((fractpart * 1000u) / 0x100000000u);
        // NTP seconds count from this UTC epoch, so the milliseconds are added to it.
        s_network_date = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        s_network_date = s_network_date.AddMilliseconds((long)milliseconds); // Returns UTC Time
        // Cleared so that a later query waits for its own reply.
        s_ntp_data = null;
        Debug.Log("NetworkStateManager: Server date is " + s_network_date.ToLongDateString() + " " + s_network_date.ToLongTimeString());
    }

    /// <summary>
    /// Maps value into the inclusive range min..max by wrapping around; max must be at least min,
    /// since a range of 0 would divide by zero. wrap(5, 0, 4) gives 0. wrap(-1, 0, 4) first adds 5
    /// to reach 4, then gives 4.
    /// </summary>
    private static int wrap(int value, int min, int max)
    {
        int range = max - min + 1;

        if (value < min)
        {
            value += (range) * ((min - value) / range + 1);
        }

        return min + ((value - min) % (range));
    }
}
