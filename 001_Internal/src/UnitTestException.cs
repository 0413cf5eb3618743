using System;
using System.Diagnostics;

/// <summary>
/// An <see cref="Exception"/> thrown whenever a unit test fails.
/// </summary>
public class UnitTestException : Exception
{
    /// <summary>
    /// An <see cref="Int32"/> representing the line number where the unit test that failed is located.
    /// </summary>
    public int LineNumber { get; private set; }

    /// <summary>
    /// Initializes this <see cref="UnitTestException"/> class.
    /// </summary>
    public UnitTestException()
    {
        // Every constructor calls set_line_number directly, so the frame depth below holds for all
        // of them.
        set_line_number();
    }

    /// <summary>
    /// Initializes this <see cref="UnitTestException"/> class and sets it's message.
    /// </summary>
    /// <param name="message">A <see cref="String"/> of the message to set this message to.</param>
    public UnitTestException(string message) : base(message)
    {
        set_line_number();
    }

    /// <summary>
    /// Initializes this <see cref="UnitTestException"/> class, formatts the message, and sets it's message.
    /// </summary>
    /// <param name="message">A <see cref="String"/> of the message to format.</param>
    /// <param name="p">A <see cref="List{String}"/> of all parameters to format the message with.</param>
    public UnitTestException(string message, params string[] p) : base(string.Format(message, p))
    {
        set_line_number();
    }

    /// <summary>
    /// Initializes this <see cref="UnitTestException"/> class, formatts the message, and sets it's message.
    /// </summary>
    /// <param name="message">A <see cref="String"/> of the message to format.</param>
    /// <param name="p">A <see cref="List{Object}"/> of all parameters to format the message with.</param>
    public UnitTestException(string message, params object[] p) : base(string.Format(message, p))
    {
        set_line_number();
    }

    /// <summary>
    /// Frame 0 is this method, 1 is the constructor, 2 is the Unit check that throws, and 3 is the
    /// test method. This only holds when the exception is created inside a Unit method called
    /// straight from the test. File info must be present, or the line is 0.
    /// </summary>
    private void set_line_number()
    {
        StackFrame frame = new StackFrame(3, true);
        LineNumber = frame.GetFileLineNumber();
    }
}
