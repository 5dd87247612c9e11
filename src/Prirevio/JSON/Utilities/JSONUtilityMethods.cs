/*
 * Converts Unity value types, float collections and string dictionaries into SimpleJSON nodes, and
 * reads JSON back into typed values with validation. Parsing temporarily switches the current
 * culture to the invariant culture, so any culture-sensitive handling inside the parser does not
 * depend on the machine's locale. Each Check method follows one pattern: it returns whether the
 * node passed, hands back the converted value through an out parameter, and appends one line per
 * problem to a StringBuilder owned by the caller, with the caller's prefix and suffix around each
 * message. The Vector2, Vector3 and Vector4 readers build on the generic float-vector reader with
 * a fixed size, and the quaternion and rect readers build on the Vector4 reader. On the writing
 * side, quaternions and rects go through the Vector4 writer, in the same component order that the
 * readers expect.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Prirevio.JSON.Utilities
{
    public static class JSONUtilityMethods
    {
        /// <summary>
        /// Returns null on either kind of failure, when the parser returns null or when it throws,
        /// and logs a warning in both cases. Callers must null-check the result rather than catch
        /// exceptions. The setter used here changes the culture of the current thread only.
        /// </summary>
        public static JSONNode ParseJSONWithInvariantCulture(string jsonString)
        {
            JSONNode result = null;
            // Captured before the try block so that the finally block can put it back even if
            // parsing throws.
            CultureInfo oldCulture = CultureInfo.CurrentCulture;

            try
            {
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

                result = SimpleJSON.JSON.Parse(jsonString);

                if (result == null)
                {
                    Debug.LogWarning("Unable to parse JSON string!");
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Unable to parse JSON string: " + e);
            }
            finally
            {
                // Runs on every path, including after an exception, so the caller's thread never
                // keeps the invariant culture.
                CultureInfo.CurrentCulture = oldCulture;
            }

            return result;
        }

        /// <summary>
        /// Every value is stored as a JSON string, even text that looks like a number or a boolean.
        /// A null dictionary throws from the foreach loop; an empty one gives an empty object.
        /// </summary>
        public static JSONObject DictionaryToJSON(Dictionary<string, string> dictionary)
        {
            JSONObject jsonObject = new JSONObject();

            foreach (KeyValuePair<string, string> keyValuePair in dictionary)
            {
                jsonObject.Add(keyValuePair.Key, new JSONString(keyValuePair.Value));
            }

            return jsonObject;
        }

        /// <summary>
        /// Appends the elements in array order, so index i in the JSON matches index i in the
        /// input. An empty array gives an empty JSON array.
        /// </summary>
        public static JSONArray FloatArrayToJSON(float[] array)
        {
            JSONArray result = new JSONArray();

            foreach (float number in array)
            {
                result.Add(number);
            }

            return result;
        }

        /// <summary>
        /// Same output as FloatArrayToJSON, but for a list. Element order is kept.
        /// </summary>
        public static JSONArray FloatListToJSON(List<float> array)
        {
            JSONArray result = new JSONArray();

            foreach (float number in array)
            {
                result.Add(number);
            }

            return result;
        }

        /// <summary>
        /// Writes [x, y]. CheckJSONVector2 reads the same layout back.
        /// </summary>
        public static JSONArray Vector2ToJSON(Vector2 vector)
        {
            JSONArray result = new JSONArray();

            result.Add(vector.x);
            result.Add(vector.y);

            return result;
        }

        /// <summary>
        /// Writes [x, y, z]. CheckJSONVector3 reads the same layout back.
        /// </summary>
        public static JSONArray Vector3ToJSON(Vector3 vector)
        {
            JSONArray result = new JSONArray();

            result.Add(vector.x);
            result.Add(vector.y);
            result.Add(vector.z);

            return result;
        }

        /// <summary>
        /// Writes [x, y, z, w]. CheckJSONVector4 reads the same layout back.
        /// </summary>
        public static JSONArray Vector4ToJSON(Vector4 vector)
        {
            JSONArray result = new JSONArray();

            result.Add(vector.x);
            result.Add(vector.y);
            result.Add(vector.z);
            result.Add(vector.w);

            return result;
        }

        /// <summary>
        /// Stores the quaternion as [x, y, z, w], the order CheckJSONQuaternion reads. The values
        /// are copied as they are, without normalising.
        /// </summary>
        public static JSONArray QuaternionToJSON(Quaternion quaternion)
        {
            Vector4 vector = new Vector4(quaternion.x, quaternion.y, quaternion.z, quaternion.w);
            return Vector4ToJSON(vector);
        }

        /// <summary>
        /// Stores the rect as [x, y, width, height], not as corner points. CheckJSONRect maps these
        /// four slots back in the same order.
        /// </summary>
        public static JSONArray RectToJSON(Rect rect)
        {
            Vector4 vector = new Vector4(rect.x, rect.y, rect.width, rect.height);
            return Vector4ToJSON(vector);
        }

        /// <summary>
        /// On failure the out value is string.Empty, so callers must use the return value, not the
        /// string, to tell a missing node from an empty one. The builder is only appended to, and
        /// only when a check fails, so a null builder throws only on the failure path.
        /// </summary>
        public static bool CheckJSONString(JSONNode jsonNode, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out string result)
        {
            result = string.Empty;
            bool foundAllData = true;
            if (jsonNode == null)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode doesn't exist. " + errorSuffix);
                foundAllData = false;
            }
            else if (!jsonNode.IsString)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't a valid string. " + errorSuffix);
                foundAllData = false;
            }
            else
            {
                result = jsonNode.Value;
            }

            return foundAllData;
        }

        /// <summary>
        /// On failure the out value is false, which is the same as a real false in the JSON. Only
        /// the return value tells the two apart.
        /// </summary>
        public static bool CheckJSONBoolean(JSONNode jsonNode, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out bool result)
        {
            result = false;
            bool foundAllData = true;
            if (jsonNode == null)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode doesn't exist. " + errorSuffix);
                foundAllData = false;
            }
            else if (!jsonNode.IsBoolean)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't a valid boolean. " + errorSuffix);
                foundAllData = false;
            }
            else
            {
                result = jsonNode.AsBool;
            }

            return foundAllData;
        }

        /// <summary>
        /// The three range checks run one after another rather than as else-ifs, so one value can
        /// add several error lines. The bounds are inclusive: a value equal to minValue or maxValue
        /// passes. Example: with minValue 0, maxValue 1 and disallowedValue 0, a node holding 0
        /// passes both bounds but fails the disallowed check, so the method returns false with
        /// result 0. The out value keeps the parsed number even when a range check fails; it stays
        /// 0 only when the node is missing or is not a number.
        /// </summary>
        public static bool CheckJSONFloat(JSONNode jsonNode, float? minValue, float? maxValue, float? disallowedValue, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out float result)
        {
            result = 0f;
            bool foundAllData = true;
            if (jsonNode == null)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode doesn't exist. " + errorSuffix);
                foundAllData = false;
            }
            else if (!jsonNode.IsNumber)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't a valid number. " + errorSuffix);
                foundAllData = false;
            }
            else
            {
                // The value is read before the range checks so that they compare the converted
                // float, not the raw JSON text.
                result = jsonNode.AsFloat;

                if (minValue.HasValue && result < minValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is below the minimum value (" + minValue + "). " + errorSuffix);
                    foundAllData = false;
                }

                if (maxValue.HasValue && result > maxValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is above the maximum value (" + maxValue + "). " + errorSuffix);
                    foundAllData = false;
                }

                if (disallowedValue.HasValue && result == disallowedValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is an disallowed number. " + errorSuffix);
                    foundAllData = false;
                }
            }

            return foundAllData;
        }

        /// <summary>
        /// Works the same way as CheckJSONFloat, but reads and compares in double precision, so
        /// bounds close together are not rounded to float.
        /// </summary>
        public static bool CheckJSONDouble(JSONNode jsonNode, double? minValue, double? maxValue, double? disallowedValue, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out double result)
        {
            result = 0d;
            bool foundAllData = true;
            if (jsonNode == null)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode doesn't exist. " + errorSuffix);
                foundAllData = false;
            }
            else if (!jsonNode.IsNumber)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't a valid number. " + errorSuffix);
                foundAllData = false;
            }
            else
            {
                result = jsonNode.AsDouble;

                if (minValue.HasValue && result < minValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is below the minimum value (" + minValue + "). " + errorSuffix);
                    foundAllData = false;
                }

                if (maxValue.HasValue && result > maxValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is above the maximum value (" + maxValue + "). " + errorSuffix);
                    foundAllData = false;
                }

                if (disallowedValue.HasValue && result == disallowedValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is an disallowed number. " + errorSuffix);
                    foundAllData = false;
                }
            }

            return foundAllData;
        }

        /// <summary>
        /// Works the same way as CheckJSONFloat, but the min, max and disallowed checks run on the
        /// value after it has been converted to int.
        /// </summary>
        public static bool CheckJSONInt(JSONNode jsonNode, int? minValue, int? maxValue, int? disallowedValue, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out int result)
        {
            result = 0;
            bool foundAllData = true;
            if (jsonNode == null)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode doesn't exist. " + errorSuffix);
                foundAllData = false;
            }
            else if (!jsonNode.IsNumber)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't a valid number. " + errorSuffix);
                foundAllData = false;
            }
            else
            {
                result = jsonNode.AsInt;

                if (minValue.HasValue && result < minValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is below the minimum value (" + minValue + "). " + errorSuffix);
                    foundAllData = false;
                }

                if (maxValue.HasValue && result > maxValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is above the maximum value (" + maxValue + "). " + errorSuffix);
                    foundAllData = false;
                }

                if (disallowedValue.HasValue && result == disallowedValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is an disallowed number. " + errorSuffix);
                    foundAllData = false;
                }
            }

            return foundAllData;
        }

        /// <summary>
        /// Works the same way as CheckJSONFloat for unsigned 64-bit values. The checks compare the
        /// converted ulong.
        /// </summary>
        public static bool CheckJSONULong(JSONNode jsonNode, ulong? minValue, ulong? maxValue, ulong? disallowedValue, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out ulong result)
        {
            result = 0;
            bool foundAllData = true;
            if (jsonNode == null)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode doesn't exist. " + errorSuffix);
                foundAllData = false;
            }
            else if (!jsonNode.IsNumber)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't a valid number. " + errorSuffix);
                foundAllData = false;
            }
            else
            {
                result = jsonNode.AsULong;

                if (minValue.HasValue && result < minValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is below the minimum value (" + minValue + "). " + errorSuffix);
                    foundAllData = false;
                }

                if (maxValue.HasValue && result > maxValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is above the maximum value (" + maxValue + "). " + errorSuffix);
                    foundAllData = false;
                }

                if (disallowedValue.HasValue && result == disallowedValue)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode is an disallowed number. " + errorSuffix);
                    foundAllData = false;
                }
            }

            return foundAllData;
        }

        /// <summary>
        /// The out value is null on failure. On success it is the node viewed as a JSONObject,
        /// ready for keyed lookups.
        /// </summary>
        public static bool CheckJSONObject(JSONNode jsonNode, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out JSONObject result)
        {
            result = null;
            bool foundAllData = true;
            if (jsonNode == null)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode doesn't exist. " + errorSuffix);
                foundAllData = false;
            }
            else if (!jsonNode.IsObject)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't a valid object. " + errorSuffix);
                foundAllData = false;
            }
            else
            {
                result = jsonNode.AsObject;
            }

            return foundAllData;
        }

        /// <summary>
        /// The out value is null on failure. On success it is the node viewed as a JSONArray, ready
        /// for indexed reads.
        /// </summary>
        public static bool CheckJSONArray(JSONNode jsonNode, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out JSONArray result)
        {
            result = null;
            bool foundAllData = true;
            if (jsonNode == null)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode doesn't exist. " + errorSuffix);
                foundAllData = false;
            }
            else if (!jsonNode.IsArray)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't a valid array. " + errorSuffix);
                foundAllData = false;
            }
            else
            {
                result = jsonNode.AsArray;
            }

            return foundAllData;
        }

        /// <summary>
        /// Unlike the single-value checks, this method reads jsonNode.IsArray at once without
        /// testing for null, so callers must pass a non-null node. A null vectorSize accepts any
        /// length. A size mismatch adds one error and skips the element checks, so the result stays
        /// empty. A non-number slot is left out of the result, so the list can be shorter than the
        /// JSON array and later indices shift. Example: [1, "a", 3] with size 3 logs slot 1,
        /// returns false, and gives [1, 3].
        /// </summary>
        public static bool CheckJSONVector(JSONNode jsonNode, int? vectorSize, float? minValue, float? maxValue, float? disallowedValue, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out List<float> result)
        {
            result = new List<float>();

            if (vectorSize.HasValue)
            {
                // Preallocates for the expected size. A negative vectorSize would make the List
                // capacity setter throw before any JSON is read.
                result.Capacity = vectorSize.Value;
            }

            bool foundAllData = true;
            if (!jsonNode.IsArray)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't a valid array. " + errorSuffix);
                foundAllData = false;
            }
            else
            {
                JSONArray vectorJSON = jsonNode.AsArray;

                // The size test runs before any element test, so a wrong-length array reports only
                // its length, not problems inside the slots.
                if (vectorSize.HasValue && vectorJSON.Count != vectorSize)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't exactly " + vectorSize + " numbers. " + errorSuffix);
                    foundAllData = false;
                }
                else 
                {
                    // The loop does not stop at the first bad slot, so every failing slot gets its
                    // own line in the error builder.
                    for (int i = 0; i < vectorJSON.Count; ++i)
                    {
                        if (!vectorJSON[i].IsNumber)
                        {
                            errorStringBuilder.AppendLine(errorPrefix + " JSONNode has a non-number in slot " + i + ". " + errorSuffix);
                            foundAllData = false;
                        }
                        else
                        {
                            float value = vectorJSON[i].AsFloat;

                            if (minValue.HasValue && value < minValue)
                            {
                                errorStringBuilder.AppendLine(errorPrefix + " JSONNode has a number below the minimum value (" + minValue + ") in slot " + i + ". " + errorSuffix);
                                foundAllData = false;
                            }

                            if (maxValue.HasValue && value > maxValue)
                            {
                                errorStringBuilder.AppendLine(errorPrefix + " JSONNode has a number above the maximum value (" + maxValue + ") in slot " + i + ". " + errorSuffix);
                                foundAllData = false;
                            }

                            if (disallowedValue.HasValue && value == disallowedValue)
                            {
                                errorStringBuilder.AppendLine(errorPrefix + " JSONNode has disallowed number in slot " + i + ". " + errorSuffix);
                                foundAllData = false;
                            }

                            // Numbers that fail a range or disallowed check are still added. Only
                            // non-numbers are left out, so on a range failure the list keeps its
                            // full length.
                            result.Add(value);
                        }
                    }
                }
            }

            return foundAllData;
        }

        /// <summary>
        /// Works the same way as CheckJSONVector, but each slot is converted to int before the
        /// checks and before it is stored.
        /// </summary>
        public static bool CheckJSONIntVector(JSONNode jsonNode, int? vectorSize, int? minValue, int? maxValue, int? disallowedValue, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out List<int> result)
        {
            result = new List<int>();

            if (vectorSize.HasValue)
            {
                result.Capacity = vectorSize.Value;
            }

            bool foundAllData = true;
            if (!jsonNode.IsArray)
            {
                errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't a valid array. " + errorSuffix);
                foundAllData = false;
            }
            else
            {
                JSONArray vectorJSON = jsonNode.AsArray;

                if (vectorSize.HasValue && vectorJSON.Count != vectorSize)
                {
                    errorStringBuilder.AppendLine(errorPrefix + " JSONNode isn't exactly " + vectorSize + " numbers. " + errorSuffix);
                    foundAllData = false;
                }
                else
                {
                    for (int i = 0; i < vectorJSON.Count; ++i)
                    {
                        if (!vectorJSON[i].IsNumber)
                        {
                            errorStringBuilder.AppendLine(errorPrefix + " JSONNode has a non-number in slot " + i + ". " + errorSuffix);
                            foundAllData = false;
                        }
                        else
                        {
                            int value = vectorJSON[i].AsInt;

                            if (minValue.HasValue && value < minValue)
                            {
                                errorStringBuilder.AppendLine(errorPrefix + " JSONNode has a number below the minimum value (" + minValue + ") in slot " + i + ". " + errorSuffix);
                                foundAllData = false;
                            }

                            if (maxValue.HasValue && value > maxValue)
                            {
                                errorStringBuilder.AppendLine(errorPrefix + " JSONNode has a number above the maximum value (" + maxValue + ") in slot " + i + ". " + errorSuffix);
                                foundAllData = false;
                            }

                            if (disallowedValue.HasValue && value == disallowedValue)
                            {
                                errorStringBuilder.AppendLine(errorPrefix + " JSONNode has disallowed number in slot " + i + ". " + errorSuffix);
                                foundAllData = false;
                            }

                            result.Add(value);
                        }
                    }
                }
            }

            return foundAllData;
        }

        /// <summary>
        /// The indexing below is reached only when CheckJSONVector has succeeded. Success means the
        /// length was exactly 2 and every slot was numeric, so the list has exactly two entries. On
        /// failure the result is Vector2.zero.
        /// </summary>
        public static bool CheckJSONVector2(JSONNode jsonNode, float? minValue, float? maxValue, float? disallowedValue, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out Vector2 result)
        {
            result = Vector2.zero;

            if (!CheckJSONVector(jsonNode, 2, minValue, maxValue, disallowedValue, errorPrefix, errorSuffix, ref errorStringBuilder, out List<float> vectorList))
            {
                return false;
            }

            result = new Vector2(vectorList[0], vectorList[1]);

            return true;
        }

        /// <summary>
        /// Same contract as CheckJSONVector2 with three components. On failure the result is
        /// Vector3.zero.
        /// </summary>
        public static bool CheckJSONVector3(JSONNode jsonNode, float? minValue, float? maxValue, float? disallowedValue, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out Vector3 result)
        {
            result = Vector3.zero;

            if (!CheckJSONVector(jsonNode, 3, minValue, maxValue, disallowedValue, errorPrefix, errorSuffix, ref errorStringBuilder, out List<float> vectorList))
            {
                return false;
            }

            result = new Vector3(vectorList[0], vectorList[1], vectorList[2]);

            return true;
        }

        /// <summary>
        /// Same contract as CheckJSONVector2 with four components. Both the quaternion and rect
        /// readers depend on this method.
        /// </summary>
        public static bool CheckJSONVector4(JSONNode jsonNode, float? minValue, float? maxValue, float? disallowedValue, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out Vector4 result)
        {
            result = Vector4.zero;

            if (!CheckJSONVector(jsonNode, 4, minValue, maxValue, disallowedValue, errorPrefix, errorSuffix, ref errorStringBuilder, out List<float> vectorList))
            {
                return false;
            }

            result = new Vector4(vectorList[0], vectorList[1], vectorList[2], vectorList[3]);

            return true;
        }

        /// <summary>
        /// Passes no bounds, so any four numbers are accepted and stored as x, y, z, w without
        /// normalising. On failure the result is Quaternion.identity, not an all-zero quaternion.
        /// </summary>
        public static bool CheckJSONQuaternion(JSONNode jsonNode, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out Quaternion result)
        {
            result = Quaternion.identity;

            if (!CheckJSONVector4(jsonNode, null, null, null, errorPrefix, errorSuffix, ref errorStringBuilder, out Vector4 vec4))
            {
                return false;
            }

            result = new Quaternion(vec4.x, vec4.y, vec4.z, vec4.w);

            return true;
        }

        /// <summary>
        /// Passes no bounds, so a negative width or height is accepted. On failure the result is
        /// Rect.zero.
        /// </summary>
        public static bool CheckJSONRect(JSONNode jsonNode, string errorPrefix, string errorSuffix, ref StringBuilder errorStringBuilder, out Rect result)
        {
            result = Rect.zero;

            if (!CheckJSONVector4(jsonNode, null, null, null, errorPrefix, errorSuffix, ref errorStringBuilder, out Vector4 vec4))
            {
                return false;
            }

            // The Vector4 indexer maps 0 to 3 onto x, y, z and w, which here become x, y, width
            // and height, matching RectToJSON.
            result = new Rect(vec4[0], vec4[1], vec4[2], vec4[3]);

            return true;
        }
    }
}
