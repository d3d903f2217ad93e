/*
 * Converts between JSON text and a JsonNode tree. Read and ReadFile decode a whole UTF-8 stream
 * into one string and hand it to Parse, a single-pass character scanner. Parse keeps a stack of
 * open objects and arrays, buffers the current token and name, and turns each finished token into
 * a typed node through CreateObject and AddValue. Write and WriteFile go the other way through
 * Serialize, which offers the node to each type-specific writer. The stream methods log the
 * exception message and stack trace and return false instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;
using System.Globalization;

namespace Json.Model
{
public class JsonFile
{
    #region Methods

    #region Stream
    /// <summary>
    /// Deserializes the abstract tree structure.
    /// </summary>
    /// <param name="stream">The stream.</param>
    /// <param name="rootObject">The root of the tree.</param>
    public static bool Read(Stream stream, out JsonNode rootObject)
    {
        // Set first, so a failure anywhere below leaves the caller with null.
        rootObject = null;
        StreamReader reader = null;
        try
        {
            // Disposing the reader in finally also closes the stream that was passed in, so the
            // stream cannot be reused after Read.
            reader = new StreamReader(stream, Encoding.UTF8);
            string content = reader.ReadToEnd();
            // Any exception from Parse, such as a stray closing bracket, an unterminated string or
            // a broken escape, lands in the catch below; text that holds no object or array parses
            // to null and still returns true.
            rootObject = Parse(content);
        }
        catch (System.Exception e)
        {
            App.Logging2.LogSinkRegistry.WriteFormatToDefault("ja5", new object[] { e.Message, e.StackTrace });
            return(false);
        }
        finally
        {
            if (reader != null) reader.Dispose();
        }

        return(true);
    }

    /// <summary>
    /// Deserializes the abstract tree structure.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="rootObject">The root of the tree.</param>
    public static bool ReadFile(string fileName, out JsonNode rootObject)
    {
        // If OpenRead returns null the file could not be opened; both that and a parse failure
        // surface as false.
        Stream stream = App.FileSystem.FileOperations.OpenRead(fileName);
        if (stream == null)
        {
            rootObject = null;
            return(false);
        }

        return(Read(stream, out rootObject));
    }

    /// <summary>
    /// Serializes the specified abstract tree structure.
    /// </summary>
    /// <param name="stream">The stream.</param>
    /// <param name="rootObject">The root of the tree.</param>
    public static bool Write(Stream stream, JsonNode rootObject)
    {
        StreamWriter writer = null;
        try
        {
            // Disposing the writer in finally flushes the text and closes the stream.
            writer = new StreamWriter(stream, Encoding.UTF8);
            // The whole tree is built in memory as one string before it is written.
            writer.Write(Serialize(rootObject));
        }
        catch (System.Exception e)
        {
            App.Logging2.LogSinkRegistry.WriteFormatToDefault("ja6", new object[] { e.Message, e.StackTrace });
            return(false);
        }
        finally
        {
            if (writer != null) writer.Dispose();
        }

        return(true);
    }

    /// <summary>
    /// Serializes the specified abstract tree structure.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="rootObject">The root of the tree.</param>
    public static bool WriteFile(string fileName, JsonNode rootObject)
    {
        Stream stream = App.FileSystem.FileOperations.OpenWrite(fileName);
        if (stream == null) return(false);

        return(Write(stream, rootObject));
    }
    #endregion // Stream

    /// <summary>
    /// Types a token in a fixed order: quoted tokens are strings, then come the null literal, int,
    /// float and bool, and anything left over is a string. Examples: 42 gives JsonInt; 4.5 and 1e3
    /// give JsonFloat, because the integer style rejects an exponent; 3000000000 overflows int and
    /// becomes JsonFloat; a quoted "null" stays a JsonString.
    /// </summary>
    private static JsonNode CreateObject(string strValue, bool isString)
    {
        // string is a string
        if (isString == true)
        {
            return(new JsonString(strValue));
        }

        // check for null
        if (strValue == "null")
        {
            // A plain JsonNode with no subtype stands for the null literal.
            return(new JsonNode());
        }

        int newInt;
        if (int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out newInt) == true)
        {
            return(new JsonInt(newInt));
        }

        float newFloat;
        if (float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out newFloat) == true)
        {
            return(new JsonFloat(newFloat));
        }

        bool newBool;
        // bool.TryParse accepts true and false in any letter case.
        if (bool.TryParse(strValue, out newBool) == true)
        {
            return(new JsonBool(newBool));
        }

        return(new JsonString(strValue));
    }

    /// <summary>
    /// Attaches a finished node to the current container: an array takes it whatever the name, and
    /// an object needs a non-empty name. Returns false and attaches nothing when there is no
    /// container yet (the outermost { or [), when an object gets an empty name, or when the
    /// container is neither type.
    /// </summary>
    private static bool AddValue(JsonNode rootObject, JsonNode newObject, string name)
    {
        if (rootObject == null) return(false);

        // array
        JsonArray jsonArray = rootObject as JsonArray;
        if (jsonArray != null)
        {
            jsonArray.Add(newObject);
            return(true);
        }
            
        // value
        if (string.IsNullOrEmpty(name) == false)
        {
            JsonObject jsonBlock = rootObject as JsonObject;
            if (jsonBlock != null)
            {
                jsonBlock.Add(new JsonProperty(name, newObject));
                return(true);
            }
        }

        return(false);
    }

    /// <summary>
    /// Reads the specified document.
    /// </summary>
    /// <param name="document">The document.</param>
    public static JsonNode Parse(string document)
    {
        // jsonHierarchy holds the open containers, innermost on top; rootObject is the container
        // that new values go into, and after the last close it is the outermost container, which
        // is returned.
        Stack<JsonNode> jsonHierarchy = new Stack<JsonNode>();
        JsonNode rootObject = null;
        int i = 0;
        // strBuffer collects the current token and strName the text before the last colon;
        // inString tracks whether the scanner is between quotes, while isString records that the
        // pending token was quoted, so an empty "" still yields a value.
        string strBuffer = string.Empty;
        string strName = string.Empty;
        bool inString = false;
        bool isString = false;

        for(; i < document.Length; ++i)
        {
            // ignore whitespace outside string
            switch (document[i])
            {
                // Spaces and tabs are kept only inside quotes, so unquoted tokens never contain
                // whitespace.
                case ' ':
                case '\t':
                {
                    if (inString == true)
                        strBuffer += document[i];
                    break;
                }

                case '\n':
                case '\r':
                {
                    // line breaks are always dropped
                    break;
                }
            
                case '{':
                {
                    if (inString == true)
                    {
                        strBuffer += document[i];
                    }
                    else
                    {
                        // block
                        jsonHierarchy.Push(new JsonObject());
                        // Attaches the new object to the enclosing container under the pending
                        // name, or appends it if that container is an array; for the outermost
                        // brace there is no container yet, so the object only becomes the root.
                        AddValue(rootObject, jsonHierarchy.Peek(), strName.Trim());
                        strName = string.Empty;
                        strBuffer = string.Empty;
                        rootObject = jsonHierarchy.Peek();
                    }

                    break;
                }
            
                case '[':
                {
                    if (inString == true)
                    {
                        strBuffer += document[i];
                    }
                    else
                    {
                        // array
                        jsonHierarchy.Push(new JsonArray());
                        // Same steps as for an object, with an array as the new current container.
                        AddValue(rootObject, jsonHierarchy.Peek(), strName.Trim());
                        strName = string.Empty;
                        strBuffer = string.Empty;
                        rootObject = jsonHierarchy.Peek();
                    }

                    break;
                }

                case ']':
                case '}':
                {
                    if (inString == true)
                    {
                        strBuffer += document[i];
                    }
                    else
                    {
                        // end of block
                        if (jsonHierarchy.Count == 0) throw new System.Exception("Invalid hierarchy");

                        // The container is popped, but rootObject still points at it, so a pending
                        // token is added to the container being closed before control moves back
                        // to its parent. Example: in {"a":[1,2]} the ] adds 2 to the array and
                        // makes the object current again, and the final } finds the stack empty
                        // and keeps the object as the result.
                        jsonHierarchy.Pop();
                        if(strBuffer != string.Empty || isString == true)
                        {
                            strName = strName.Trim();
                            AddValue(rootObject, CreateObject(strBuffer, isString), strName.Trim());
                            isString = false;
                        }
                
                        strName = string.Empty;
                        strBuffer = string.Empty;

                        // After the outermost close, continue skips the Peek on an empty stack and
                        // leaves rootObject on the container just closed.
                        if (jsonHierarchy.Count <= 0)continue;
                        rootObject = jsonHierarchy.Peek();
                    }

                    break;
                }
            
                case ':':
                {
                    // delimiter for attribute name
                    if (inString == true)
                    {
                        strBuffer += document[i];
                    }
                    else
                    {
                        // Everything buffered since the last delimiter becomes the name, and
                        // clearing isString keeps the name's quotes apart from the value's, so in
                        // {"a":"b"} only b counts as quoted.
                        strName = strBuffer;
                        strBuffer = string.Empty;
                        isString = false;
                    }

                    break;
                }
            
                case '\"':
                {
                    // found a string
                    inString = !inString;
                    isString = (inString == true ? true : isString);
                    break;
                }
            
                case ',':
                {
                    if (inString == true)
                    {
                        // Inside quotes a comma is ordinary text.
                        strBuffer += document[i];
                    }
                    else
                    {
                        // An empty unquoted buffer emits nothing, so a trailing comma or a value
                        // after a nested container adds no extra node.
                        if(strBuffer != string.Empty || isString == true) AddValue(rootObject, CreateObject(strBuffer, isString), strName.Trim());
                        strName = string.Empty;
                        strBuffer = string.Empty;
                        isString = false;
                    }

                    break;
                }
            
                case '\\':
                {	// escape sequences
                    ++i;
                    if (inString == true)
                    {
                        char c = document[i];
                        switch(c)
                        {
                            case 't':
                                strBuffer += '\t';
                                break; // tab
                            case 'r':
                                strBuffer += '\r';
                                break; // carriage return
                            case 'n':
                                strBuffer += '\n';
                                break; // new line
                            case 'b':
                                strBuffer += '\b';
                                break; // backspace
                            case 'f':
                                strBuffer += '\f';
                                break; // form feed
                            case 'u':
                            {
                                string hex = document.Substring(i + 1, 4);
                                strBuffer += (char)int.Parse(hex, NumberStyles.AllowHexSpecifier);
                                i += 4;
                                break; // unicode character "&#1234;"
                            }

                            default:
                                // Other escaped characters, such as a quote, a backslash or a
                                // slash, are kept as written, so an escaped quote stays in the
                                // string without toggling inString.
                                strBuffer += c;
                                break;
                        }
                    }

                    break;
                }
            
                default:
                {
                    // The letters, digits, signs and dots of unquoted values land here, as do
                    // characters inside strings that have no case of their own.
                    strBuffer += document[i];
                    break;
                }
            }
        }

        // An open quote at the end is an error; text that held no { or [ returns null.
        if (inString == true) throw new System.Exception("JSON escape sequence \"\\\"\" missing.");
        return(rootObject);
    }

    /// <summary>
    /// Serializes the specified tree to text.
    /// </summary>
    /// <param name="rootObject">The root of the tree.</param>
    public static string Serialize(JsonNode rootObject)
    {
        StringBuilder stringBuilder = new StringBuilder();
        // Each writer casts with as and returns without output when the node is not its type, so
        // the calls act as a type switch; a null root matches none of them and gives an empty
        // string.
        SerializeObject(stringBuilder, rootObject as JsonObject, 0);
        SerializeArray(stringBuilder, rootObject as JsonArray, 0);
        SerializeFloat(stringBuilder, rootObject as JsonFloat);
        SerializeInt(stringBuilder, rootObject as JsonInt);
        SerializeBool(stringBuilder, rootObject as JsonBool);
        SerializeString(stringBuilder, rootObject as JsonString);
        SerializeNull(stringBuilder, rootObject);
        return(stringBuilder.ToString());
    }

    private static bool Indent(StringBuilder builder, int indent)
    {
        // Writes two spaces per level; the return value is always true and is never used.
        int i = 0;
        for (; i < indent; ++i)
        {
            builder.Append("  ");
        }

        return(true);
    }

    private static string Escape(string text)
    {
        StringBuilder result = new StringBuilder();
        foreach(char ch in text)	{
            switch(ch)
            {
                case '\\': result.Append("\\\\"); break;		// backslash \
                case '\"': result.Append("\\\""); break;		// double quote "
                case '\n': result.Append("\\n"); break;			// new line
                case '\r': result.Append("\\r"); break;			// carriage return
                case '\t': result.Append("\\t"); break;			// tab \t
                case '\b': result.Append("\\b"); break;			// back space  &#8;
                case '\f': result.Append("\\f"); break;			// form feed   &#12;
                case '\v':							// vertical tab
                default:
                {
                    result.Append(ch);
                    break;	// as-is
                }
            }
        }

        return(result.ToString());
    }

    private static bool SerializeObject(StringBuilder builder, JsonObject block, int indent)
    {
        if (block == null) return(false);
        // A nested object starts on its own line; at the top level it starts at once.
        if (indent > 0) builder.Append('\n');
        // indent++ passes the current level for the opening brace and leaves the properties one
        // level deeper, and indent - 1 below restores it for the closing brace. Example: {"a":1}
        // at level 0 becomes "{\n\n  \"a\":1\n}\n".
        Indent(builder, indent++);
        builder.Append("{\n");
        bool prependComma = false;
        foreach (JsonProperty bar in block)
        {
            // Commas go between properties, never after the last one.
            if (prependComma == true) builder.Append(",\n");
            else prependComma = true;
            builder.Append("\n");
            Indent(builder, indent);
            builder.Append('\"');
            builder.Append(bar.GetName());
            builder.Append('\"');
            builder.Append(':');
            // The content goes through the same type switch as Serialize, with nested containers
            // one level deeper.
            SerializeObject(builder, bar.GetContent() as JsonObject, indent);
            SerializeArray(builder, bar.GetContent() as JsonArray, indent);
            SerializeFloat(builder, bar.GetContent() as JsonFloat);
            SerializeInt(builder, bar.GetContent() as JsonInt);
            SerializeBool(builder, bar.GetContent() as JsonBool);
            SerializeString(builder, bar.GetContent() as JsonString);
            SerializeNull(builder, bar.GetContent());
        }

        builder.Append("\n");
        Indent(builder, indent = indent - 1);
        builder.Append("}\n");
        return(true);
    }

    private static bool SerializeArray(StringBuilder builder, JsonArray array, int indent)
    {
        if (array == null) return(false);
        // Items are joined by bare commas on one line; only nested objects break the line, because
        // their level is above zero.
        builder.Append("[");
        ++indent;
        bool prependComma = false;
        foreach (JsonNode obj in array)
        {
            if (prependComma == true) builder.Append(",");
            prependComma = true;
            SerializeObject(builder, obj as JsonObject, indent);
            SerializeArray(builder, obj as JsonArray, indent);
            SerializeFloat(builder, obj as JsonFloat);
            SerializeInt(builder, obj as JsonInt);
            SerializeBool(builder, obj as JsonBool);
            SerializeString(builder, obj as JsonString);
            SerializeNull(builder, obj);
        }

        builder.Append("]");
        // After the bracket come the parent level's indent spaces and a newline, which Parse
        // ignores; [1,2] at the top level becomes [1,2] followed by a newline.
        Indent(builder, indent = indent - 1);
        builder.Append("\n");
        return(true);
    }

    private static bool SerializeFloat(StringBuilder builder, JsonFloat floatObject)
    {
        if (floatObject == null) return(false);
        // The text comes from the node's own ToString.
        builder.Append(floatObject.ToString());
        return(true);
    }

    private static bool SerializeInt(StringBuilder builder, JsonInt intObject)
    {
        if (intObject == null) return(false);
        builder.Append(intObject.ToString());
        return(true);
    }

    private static bool SerializeBool(StringBuilder builder, JsonBool boolObject)
    {
        if (boolObject == null) return(false);
        builder.Append(boolObject.ToString());
        return(true);
    }

    private static bool SerializeString(StringBuilder builder, JsonString stringObject)
    {
        if (stringObject == null) return(false);
        builder.Append('\"');
        // The content is escaped and wrapped in quotes so Parse can read it back as a string.
        builder.Append(Escape(stringObject.ToString()));
        builder.Append('\"');
        return(true);
    }

    private static bool SerializeNull(StringBuilder builder, JsonNode jsonObject)
    {
        // Only a node that reports the type name jsonObject is written as null; a null reference
        // or any other node writes nothing.
        if (jsonObject == null || jsonObject.GetTypeName() != "jsonObject") return(false);
        builder.Append("null");
        return(true);
    }
    #endregion // Methods
}
}
