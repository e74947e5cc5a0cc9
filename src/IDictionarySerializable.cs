/*
 * A contract for types that fill themselves from a string-keyed dictionary and return a bool.
 */
using System.Collections.Generic;

public interface IDictionarySerializable
{
    bool Deserialize(Dictionary<string, object> dict);
}
