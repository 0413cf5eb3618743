/// <summary>
/// Handles all errors : exceptions, code asserts, and errors
/// </summary>
public class ErrorManager : ManagerSingleton<ErrorManager>
{
	#region Public Stuff

	/// <summary>
	/// One entry per distinct message. Count grows when the same message repeats after it has been
	/// moved to the viewed list.
	/// </summary>
	public class Error
	{
		public UnityEngine.LogType LogType { get; private set; }

		public string Message { get; private set; }

		public bool IsDevLog { get; private set; }
		
		public bool IsWhitelisted { get; private set; }

		public int Count { get; set; }
		
		public Error(UnityEngine.LogType log_type, string message, bool is_dev_log)
		{
			Count      = 1;
			LogType    = log_type;
			Message    = message;
			IsDevLog   = is_dev_log;
			// Worked out once at construction. enqueue uses it to send the entry straight to the
			// viewed list without raising on_error_enqueue_event.
			IsWhitelisted = ExceptionWhitelist.is_whitelisted(message);
		}
	}

	public static event System.Action<ErrorManager.Error> on_error_enqueue_event = null;

	public ErrorManager() : base()
	{
	}
	
	public static bool HasErrors { get { return s_errors.Count > 0; } }

	public static int NumErrors { get { return s_errors.Count; } }

	public static System.Collections.Generic.List<ErrorManager.Error> ErrorsViewed { get { return s_errors_viewed; } }

	/// <summary>
	/// Moves the oldest pending error to the viewed list. Does nothing when the queue is empty.
	/// </summary>
	public static void dismiss()
	{
		if (s_errors.Count > 0)
		{
			ErrorsViewed.Add(s_errors.Dequeue());
		}
	}

	public static void log(System.Exception ex)
	{
		if (ex == null)
		{
			return;
		}

		handle_log(ex.Message, ex.StackTrace, UnityEngine.LogType.Exception);
	}

	/// <summary>
	/// Returns the oldest pending error without removing it, or null when none is pending.
	/// </summary>
	public static ErrorManager.Error peek()
	{
		if (s_errors.Count > 0)
		{
			return s_errors.Peek();
		}

		return null;
	}
	
	/// <summary>
	/// Writes pending errors first, then viewed ones, each after a separator line. Counts are not
	/// written. The StreamWriter constructor used here replaces any existing file.
	/// </summary>
	public static void save_to_file(string file_path = null)
	{
		if (string.IsNullOrEmpty(file_path))
		{
			string path = SaveStateExporter.get_save_directory();
			file_path = path + "/" + FILENAME_ERROR_LOG;
		}
		
		using (var sw = new System.IO.StreamWriter(file_path))
		{
			foreach (ErrorManager.Error error in s_errors)
			{
				sw.WriteLine("===========================================================================");
				// WriteLine of "\n" writes two line breaks, which leaves a blank line around each
				// message.
				sw.WriteLine("\n");
				sw.Write(error.Message);
				sw.WriteLine("\n");
			}

			foreach (ErrorManager.Error error in s_errors_viewed)
			{
				sw.WriteLine("===========================================================================");
				sw.WriteLine("\n");
				sw.Write(error.Message);
				sw.WriteLine("\n");
			}
		}
	}

	public static void shut_down()
	{
		remove_listeners();
	}

	private static void add_listeners()
	{
		// Removing the handlers first keeps a repeated call from subscribing them twice.
		remove_listeners();

		UnityEngine.Application.logMessageReceived += handle_log;
		DebugManager.OnLogEvent += on_debug_log_listener;
		EventDelegate.on_event_delegate_exception_event += on_event_delegate_exception_listener;
	}

	private static void remove_listeners()
	{
		UnityEngine.Application.logMessageReceived -= handle_log;
		DebugManager.OnLogEvent -= on_debug_log_listener;
		EventDelegate.on_event_delegate_exception_event -= on_event_delegate_exception_listener;
	}

	/// <summary>
	/// Callers check the pending queue for duplicates first. This method then checks the viewed
	/// list, so a message already in either place is never stored twice.
	/// </summary>
	private static void enqueue(UnityEngine.LogType log_type, string message, bool is_dev_log = false)
	{
		//Sometimes, there is a runaway for loop on error that would spam up the UI so fast
		//that the user can't respond correctly. Check if this error has already been viewed
		//and just increment the count if it has.
		for (int i = 0; i < s_errors_viewed.Count; ++i)
		{
			if (message != s_errors_viewed[i].Message)
			{
				continue;
			}

			s_errors_viewed[i].Count++;
			return;
		}
		
		ErrorManager.Error error = new ErrorManager.Error(log_type, message, is_dev_log);
		
		// Whitelisted errors never enter the queue, so they do not count toward HasErrors or
		// NumErrors.
		if (error.IsWhitelisted)
		{
			ErrorsViewed.Add(error);
		}
		else
		{
			s_errors.Enqueue(error);
			
			if (on_error_enqueue_event != null)
			{
				on_error_enqueue_event(error);
			}
		}
	}

	#endregion
	#region Private Statics
	
	private const string FILENAME_ERROR_LOG = "ZooErrors.txt";

	private const string DEBUG_MANAGER_CALL_STACK = "DebugManager:log";

	/// <summary>
	/// Errors not yet dismissed, oldest first. peek and dismiss read from the front.
	/// </summary>
	private static System.Collections.Generic.Queue<ErrorManager.Error> s_errors = new System.Collections.Generic.Queue<ErrorManager.Error>(10);

	private static System.Collections.Generic.List<ErrorManager.Error> s_errors_viewed = new System.Collections.Generic.List<ErrorManager.Error>(10);

	#endregion
	#region Event Listeners

	private static void on_debug_log_listener(LogLevel log_level, string message)
	{
		// Only error and exception levels are recorded. Other log levels are ignored.
		if (log_level != LogLevel.Error && log_level != LogLevel.Exception)
		{
			return;
		}

		// A message already pending is dropped without raising its count.
		foreach (ErrorManager.Error error in s_errors)
		{
			if (error.Message == message)
			{
				return;
			}
		}

		enqueue(EnumHelper.get_log_type(log_level), message, is_dev_log : true);
	}

	private static void handle_log(string message, string stack_trace, UnityEngine.LogType log_type)
	{
		// Plain log messages are ignored. Warnings, errors, asserts and exceptions continue.
		if (log_type == UnityEngine.LogType.Log)
		{
			return;
		}

		if (stack_trace == null)
		{
			stack_trace = string.Empty;
		}

		int i = 0;

		System.Text.StringBuilder sb = new System.Text.StringBuilder(stack_trace.Length);

		string[] stack_trace_lines = stack_trace.Split('\n');
		// The search starts at the second line and stops at the first line that begins with
		// DebugManager:log. If none matches, i stays 0 and the whole trace is kept.
		for (int count = 1; count < stack_trace_lines.Length; ++count)
		{
			if (stack_trace_lines[count].StartsWith(DEBUG_MANAGER_CALL_STACK))
			{
				// Example: for the trace "A\nDebugManager:log()\nB\nC", i becomes 2, so only B and
				// C are kept.
				i = count + 1;
				break;
			}
		}

		for (; i < stack_trace_lines.Length; ++i)
		{
			// Each kept line is written after a blank line.
			sb.AppendLine(string.Empty);
			sb.AppendLine(stack_trace_lines[i]);
		}

		// The trimmed trace becomes part of the message, so duplicates are matched on message and
		// trace together.
		message = message + "\n\n" + sb.ToString();

		foreach (ErrorManager.Error error in s_errors)
		{
			if (error.Message == message)
			{
				return;
			}
		}

		enqueue(log_type, message);
	}
	
	private static void on_event_delegate_exception_listener(System.Exception ex)
	{
		if (ex != null)
		{
			handle_log(ex.Message, ex.StackTrace, UnityEngine.LogType.Exception);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		// Keeps the manager and its log subscriptions alive across scene loads.
		UnityEngine.Object.DontDestroyOnLoad(this.gameObject);

		// The handlers stay subscribed until shut_down removes them.
		add_listeners();
	}

	#endregion
}
