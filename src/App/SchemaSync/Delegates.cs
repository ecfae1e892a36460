/*
 * Callback type through which the schema compare and copy methods pass plain-text log messages.
 */
namespace App.SchemaSync
{
    public delegate void MessageHandler(string msg);
}
