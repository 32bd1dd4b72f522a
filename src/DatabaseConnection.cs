/*
 * Holds an empty MonoBehaviour and minimal MySQL-named types: a connection that only stores its
 * string, a command with no members, and a serializable exception with the usual constructors.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

public class DatabaseConnection : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

#region mySQL

internal class MySqlConnection
{
    private string conString;

    public MySqlConnection(string conString)
    {
        this.conString = conString;
    }
}
internal class MySqlCommand
{
    public MySqlCommand()
    {
    }
}

[Serializable]
internal class MySqlException : Exception
{
    public MySqlException()
    {
    }

    public MySqlException(string message) : base(message)
    {
    }

    public MySqlException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Deserialization constructor, needed for the exception to round-trip through
    /// SerializationInfo.
    /// </summary>
    protected MySqlException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
#endregion
