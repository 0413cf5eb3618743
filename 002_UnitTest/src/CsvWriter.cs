/*
 * Writes delimited rows to a file under the Unity persistent data path, which is opened on
 * construction and either truncated or appended to. Fields are written one at a time, with a
 * delimiter only between fields of the same row. create_new_row ends a row, and Dispose ends any
 * unfinished row before closing the stream. Every public command throws once the writer is
 * disposed.
 */
using System;
using System.IO;

/// <summary>
/// Add rows.
/// </summary>
public class CsvWriter : IDisposable
{
    private const string DEFAULT_FILENAME = "CsvFile.csv";
    private const string DEFAULT_DELIMITER = ",";

    private StreamWriter m_streamwriter;
    private bool m_is_disposed;

    private string m_filename = DEFAULT_FILENAME;
    private string m_delimiter = DEFAULT_DELIMITER;
    /// <summary>
    /// Stays true until a field is written on the current row, and decides whether write_field puts
    /// a delimiter first.
    /// </summary>
    private bool m_is_current_row_empty = true;

    #region Properties

    /// <summary>
    /// The fully qualified path that the CSV file will be written to.
    /// </summary>
    public string OutputFilepath { get { return UnityEngine.Application.persistentDataPath + "/" + m_filename; } }

    #endregion

    public CsvWriter(string csv_filename = DEFAULT_FILENAME, string delimiter = DEFAULT_DELIMITER, bool append = false)
    {
        if (csv_filename == null) throw new ArgumentNullException("csv_filename");
        if (delimiter == null) throw new ArgumentNullException("delimiter");
        
        // Must be set before the stream opens, since OutputFilepath reads it.
        m_filename  = csv_filename;
        m_streamwriter = new StreamWriter(OutputFilepath, append);

        m_delimiter = delimiter;
    }

    #region Commands

    public void create_new_row()
    {
        check_if_disposed();
        m_streamwriter.Write(Environment.NewLine);
        m_is_current_row_empty = true;
    }

    /// <summary>
    /// Write a delimiter if required, then write the text.
    /// </summary>
    public void write_field(object field_value)
    {
        check_if_disposed();

        // Write a delimiter.
        if (!m_is_current_row_empty) {
            m_streamwriter.Write(m_delimiter);
        }

        m_streamwriter.Write(field_value);
        m_is_current_row_empty = false;
    }

    public void flush() 
    {
        check_if_disposed();
        m_streamwriter.Flush();
    }

    #endregion

    #region Helpers

    private void check_if_disposed()
    {
        if (m_is_disposed) throw new ObjectDisposedException(GetType().FullName);
    }

    #endregion

    #region IDisposable

    public void Dispose()
    {
        if (!m_is_disposed) {
            // Ends a partly written row so the file ends with a newline. This runs before
            // m_is_disposed is set, or create_new_row would throw.
            if (!m_is_current_row_empty) {
                create_new_row();
            }
            m_streamwriter.Dispose();
            m_is_disposed = true;
        }
    }

    #endregion

}
