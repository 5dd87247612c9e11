/*
 * Creates and deep-copies SimpleJSON node trees. Parse forwards to JSONNode.Parse, and
 * CreateJSONNodeByTag builds an empty node of a given kind. Copy uses that node as a fresh target
 * and fills it with CopyTo. CopyTo walks objects by key and arrays by index, recursing into nested
 * containers and copying leaves back through Copy.
 */
using System;
using System.Runtime.CompilerServices;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }

        /// <summary>
        /// Each built-in kind gets an empty or default node: an empty string, zero, or false. None,
        /// Custom and any other tag give null, so Copy also returns null for nodes with those tags.
        /// </summary>
        public static JSONNode CreateJSONNodeByTag(JSONNodeType tag)
        {
            switch (tag)
            {
                case JSONNodeType.Array:
                    return new JSONArray();
                case JSONNodeType.Object:
                    return new JSONObject();
                case JSONNodeType.String:
                    return new JSONString(string.Empty);
                case JSONNodeType.Number:
                    return new JSONNumber(0);
                case JSONNodeType.Boolean:
                    return new JSONBool(false);
                case JSONNodeType.NullValue:
                    return new JSONNull();
                case JSONNodeType.None:
                case JSONNodeType.Custom:
                default:
                    return null;
            }
        }

        public static JSONNode Copy(JSONNode jsonNode)
        {
            // A JSON null compares equal to null too, so only a missing reference gives null here.
            if (jsonNode is null)
                return null;

            JSONNode node = CreateJSONNodeByTag(jsonNode.Tag);
            if (node is null)
                return null;

            // The new node starts empty, so here CopyTo only fills it. Called on an already filled
            // target, the same method merges instead.
            CopyTo(node, jsonNode);

            return node;
        }

        /// <summary>
        /// Keys or indices missing from the source are left untouched in the target. The result is
        /// the source's content laid over whatever the target already held.
        /// </summary>
        public static void CopyTo(JSONNode targetJsonNode, JSONNode sourceJsonNode)
        {
            if(sourceJsonNode.IsObject)
            {
                foreach (string key in sourceJsonNode.Keys)
                {
                    JSONNode child = sourceJsonNode[key];
                    if (child.IsArray || child.IsObject)
                    {
                        // An existing container of the same kind at the target slot is reused and
                        // filled recursively rather than replaced, so nested merges keep prior
                        // content; a leaf or other kind there is replaced.
                        if(targetJsonNode[key].Tag != child.Tag)
                        {
                            if (child.IsArray)
                                targetJsonNode[key] = new JSONArray();
                            if (child.IsObject)
                                targetJsonNode[key] = new JSONObject();
                        }
                        CopyTo(targetJsonNode[key], child);
                    }
                    else
                    {
                        // Plain values are copied, so the target shares no node with the source.
                        targetJsonNode[key] = Copy(child);
                    }
                }
            }
            else if (sourceJsonNode.IsArray)
            {
                for (int i = 0; i < sourceJsonNode.Count; i++)
                {
                    JSONNode child = sourceJsonNode[i];

                    if (child.IsArray || child.IsObject)
                    {
                        // Each index follows the same reuse-or-replace rule as an object key, with
                        // positions matched one to one from 0 to Count minus 1.
                        if (targetJsonNode[i].Tag != child.Tag)
                        {
                            if (child.IsArray)
                                targetJsonNode[i] = new JSONArray();
                            if (child.IsObject)
                                targetJsonNode[i] = new JSONObject();
                        }
                        CopyTo(targetJsonNode[i], child);
                    }
                    else
                    {
                        targetJsonNode[i] = Copy(child);
                    }
                }
            }
            else
            {
                // A leaf passes only its Value to the target, and the target keeps its own node
                // type. Copy therefore builds the target with the source's tag first, so that a
                // number stays a number.
                targetJsonNode.Value = sourceJsonNode.Value;
            }
        }
    }
}
