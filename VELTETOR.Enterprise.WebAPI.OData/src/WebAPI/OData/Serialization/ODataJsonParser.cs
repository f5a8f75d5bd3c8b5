/*
 * Applies a JSON object from an OData request body onto an existing Elrivio business object, one
 * member at a time. ApplyJsonElement finds each XPO member by name, then converts simple values
 * with GetSimpleValue, builds typed arrays with GetArray, and replaces collection-change lists
 * with GetCollectionChanges; references and other collections are left untouched. A
 * write-protected member may only be sent with its current value. An optional configuration hook
 * can rewrite or suppress each simple value, and every failure except WebApiException is reported
 * as a 400 that names the property.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Interoperability;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.WebAPI.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace VELTETOR.Enterprise.WebAPI.OData.Serialization
{
    public static class ODataJsonParser
    {
        /// <summary>
        /// Returns the same instance it was given. JSON properties are applied in payload order, so
        /// a failure partway through leaves the earlier members already set.
        /// </summary>
        public static T ApplyJsonElement<T>(this T source, JsonElement jElement, IElrivioODataConfiguration odataConfiguration) where T : ElrivioBaseObject
        {
            ElrivioTypeInfo sourceObjType = source.TypeInfo;

            // Property names containing "@odata." are OData annotations, not members, and are
            // skipped.
            var x = jElement.EnumerateObject().Where(i => !i.Name.Contains("@odata."));
            foreach (var jProp in x)
            {
                string memberName = jProp.Name;
                try
                {
                    ElrivioMemberInfo memberInfo = sourceObjType.FindMember(memberName, false);
                    if (memberInfo == null)
                    {
                        // An unknown member name fails the whole request; the generic catch below
                        // turns it into a 400 response.
                        throw new InvalidOperationException($"Member {memberName} on type {sourceObjType.FullName} not found!");
                    }

                    bool isSimpleType = memberInfo.IsSimpleType;
                    // Only lists whose element type is exactly CollectionChange count here; lists
                    // of other element types fall through every branch and are ignored.
                    bool isCollectionChangesCollection = memberInfo.IsList && memberInfo.ListElementTypeInfo.Type == typeof(CollectionChange);
                    bool isArray = memberInfo.MemberType.IsArray;
                    if (isSimpleType)
                    {
                        var (value, skipValueAssigning) = GetSimpleValue(jProp.Value, memberInfo.MemberType);

                        var existingMemberValue = memberInfo.GetValue(source);
                        // A member that is not allowed on writes is still accepted when the sent
                        // value equals the current one, so clients can echo back whole objects.
                        // Equals compares boxed values, so 5 equals 5 but not 5L.
                        if (!ElrivioODataInternalConfiguration.IsMemberAllowedOnWriteOperations(memberInfo)
                            && !Equals(value, existingMemberValue))
                        {
                            // Thrown as 405 and rethrown unchanged by the WebApiException catch,
                            // so it is never converted to 400.
                            throw new WebApiException($"Member change not allowed on member {memberInfo.Name}", HttpStatusCode.MethodNotAllowed);
                        }

                        // The hook is not called for values GetSimpleValue already marked as
                        // skipped, such as year-1 dates on non-nullable members.
                        if (!skipValueAssigning
                            && odataConfiguration is {IsMemberProcessValueOnWriteOperationsEnabled: true, MemberProcessValueOnWriteOperations: not null})
                        {
                            var handlerArgs = new HandledODataValueEventArgs();
                            // The hook's return value replaces the parsed value unless the hook
                            // clears ShouldValueBeHandled; in that case the member keeps its
                            // current value.
                            var memberValue = odataConfiguration.MemberProcessValueOnWriteOperations(memberInfo, value, handlerArgs);
                            if (handlerArgs.ShouldValueBeHandled)
                            {
                                value = memberValue;
                                skipValueAssigning = false;
                            }
                            else
                            {
                                skipValueAssigning = true;
                            }
                        }

                        if (!skipValueAssigning)
                        {
                            memberInfo.SetValue(source, value);
                        }
                    }
                    else if (isArray)
                    {
                        var v = GetArray(jProp.Value, memberInfo.MemberType);
                        // The new array is typed by the member's element type, so an int[] member
                        // receives an int[] rather than an object[]; the previous array is
                        // replaced, not merged.
                        var array = Array.CreateInstance(memberInfo.MemberType.GetElementType(), v.Count);
                        for (int i = 0; i < v.Count; i++)
                        {
                            array.SetValue(v[i], i);
                        }
                        memberInfo.SetValue(source, array);
                    }
                    else if (isCollectionChangesCollection && source is ICollectionChangesProvider collectionChangesProvider)
                    {
                        // The provider's change list is cleared before adding, so the payload
                        // fully replaces any earlier changes. If the object is not an
                        // ICollectionChangesProvider, the property is ignored.
                        var collectionChanges = GetCollectionChanges(jProp.Value, memberInfo);
                        collectionChangesProvider.CollectionChanges.Clear();
                        collectionChangesProvider.CollectionChanges.AddRange(collectionChanges);
                    }

                    //We don't update collections.
                }
                catch (WebApiException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    // Wraps conversion errors such as JsonException, FormatException or
                    // InvalidOperationException as a 400, for example "Deserialization of Amount
                    // property failed - ...", and keeps the original as the inner exception.
                    throw new WebApiException("Deserialization of " + memberName + " property failed - " + e.Message, e, HttpStatusCode.BadRequest);
                }

            }

            return source;
        }

        /// <summary>
        /// Builds one CollectionChange per array element by reading every member the element type
        /// declares. If an element lacks any of them, GetProperty throws KeyNotFoundException,
        /// which the caller reports as a 400. Values are set by reflection on the public property
        /// of the same name, and the skip flag from GetSimpleValue is ignored.
        /// </summary>
        private static List<CollectionChange> GetCollectionChanges(JsonElement jsonElement, ElrivioMemberInfo memberInfo)
        {
            List<CollectionChange> result = new();

            JsonElement.ArrayEnumerator jArray = jsonElement.EnumerateArray();
            ElrivioTypeInfo listElementTypeInfo = memberInfo.ListElementTypeInfo;
            IEnumerable<ElrivioMemberInfo> listElementMemberInfos = listElementTypeInfo.GetMembers();

            foreach (JsonElement jObject in jArray)
            {
                CollectionChange collectionChange = new();

                foreach (ElrivioMemberInfo listElementMemberInfo in listElementMemberInfos)
                {
                    var (value, _) = GetSimpleValue(jObject.GetProperty(listElementMemberInfo.Name), listElementMemberInfo.MemberType);
                    listElementTypeInfo.Type.GetProperty(listElementMemberInfo.Name).SetValue(collectionChange, value);
                }

                result.Add(collectionChange);
            }

            return result;
        }

        /// <summary>
        /// Takes the element type from the array's element type, or otherwise from the first
        /// generic argument, so the elements of an int[] member are each converted as int.
        /// </summary>
        private static List<object> GetArray(JsonElement jsonElement, Type memberType)
        {
            JsonElement.ArrayEnumerator jArray = jsonElement.EnumerateArray();
            List<object> members = new();

            foreach (JsonElement jObject in jArray)
            {

                Type elementType = null;
                if (memberType.HasElementType)
                {
                    elementType = memberType.GetElementType();
                }

                if (elementType == null)
                {
                    elementType = memberType.GetGenericArguments()[0];
                }

                var (value, _) = GetSimpleValue(jObject, elementType);
                members.Add(value);
            }

            return members;
        }

        /// <summary>
        /// Converts one JSON value to a member's CLR type and returns it together with a flag that
        /// tells the caller not to assign it. When IsNullable() reports a nullable type, that type
        /// is unwrapped first and JSON null yields (null, false); on any other type JSON null
        /// throws JsonException. The typed Get calls throw when the JSON kind or range does not
        /// fit, for example 300 for a byte.
        /// </summary>
        private static (object, bool) GetSimpleValue(JsonElement jsonElement, Type memberType)
        {
            bool memberTypeIsNullable = false;
            object memberValue = null;
            bool valueAssigningSkipped = false;
            bool memberValueWasSet = false;  // needed to process Null Objects

            if (memberType.IsNullable())
            {
                memberTypeIsNullable = true;
                memberType = memberType.GetUnderlyingType();
            }

            if (memberTypeIsNullable && jsonElement.ValueKind == JsonValueKind.Null)
            {
                memberValue = null;
                memberValueWasSet = true;
            }
            else if (!memberTypeIsNullable && jsonElement.ValueKind == JsonValueKind.Null)
            {
                throw new JsonException($"Null value on non-nullable property.");
            }

            if (!memberValueWasSet)
            {
                if (memberType == typeof(short))
                {
                    memberValue = jsonElement.GetInt16();
                }
                else if (memberType == typeof(ushort))
                {
                    memberValue = jsonElement.GetUInt16();
                }
                else if (memberType == typeof(bool))
                {
                    memberValue = jsonElement.GetBoolean();
                }
                else if (memberType == typeof(byte))
                {
                    memberValue = jsonElement.GetByte();
                }
                else if (memberType == typeof(DateTime))
                {
                    //We don't want time zone offset to be included in db - we work with server locale time
                    var valueDateTime = jsonElement.GetDateTime().ToLocalTime();
                    memberValue = valueDateTime;

                    // Only non-nullable members skip values whose local year is 1; a nullable
                    // member receives such a value as sent.
                    if (valueDateTime.Year == 1 && !memberTypeIsNullable)
                    {
                        //OData expand does not support [Required] and will send zero date to not required properties
                        valueAssigningSkipped = true;
                    }
                }
                else if (memberType == typeof(DateTimeOffset))
                {
                    //We don't want time zone offset to be included in db - we work with server locale time
                    var valueDateTime = jsonElement.GetDateTimeOffset().ToLocalTime();
                    memberValue = valueDateTime;

                    if (valueDateTime.Year == 1 && !memberTypeIsNullable)
                    {
                        //OData expand does not support [Required] and will send zero date to not required properties
                        valueAssigningSkipped = true;
                    }
                }
                else if (memberType == typeof(decimal))
                {
                    memberValue = jsonElement.GetDecimal();
                }
                else if (memberType == typeof(double))
                {
                    memberValue = jsonElement.GetDouble();
                }
                else if (memberType == typeof(Guid))
                {
                    memberValue = jsonElement.GetGuid();
                }
                else if (memberType == typeof(HashCode))
                {
                    memberValue = jsonElement.GetHashCode();
                }
                else if (memberType == typeof(int))
                {
                    memberValue = jsonElement.GetInt32();
                }
                else if (memberType == typeof(long))
                {
                    memberValue = jsonElement.GetInt64();
                }
                else if (memberType == typeof(sbyte))
                {
                    memberValue = jsonElement.GetSByte();
                }
                else if (memberType == typeof(float))
                {
                    memberValue = jsonElement.GetSingle();
                }
                else if (memberType == typeof(string))
                {
                    // GetString returns null only for a JSON null; any other string is passed
                    // through ToWindowsLineEndings.
                    memberValue = jsonElement.GetString()?.ToWindowsLineEndings();
                }
                else if (memberType == typeof(uint))
                {
                    memberValue = jsonElement.GetUInt32();
                }
                else if (memberType == typeof(ulong))
                {
                    memberValue = jsonElement.GetUInt64();
                }
                else if (memberType.IsEnum)
                {
                    // Enums accept either a number or a member name. A number must be a defined
                    // value, so 7 on an enum with no 7 throws JsonException. A name goes to
                    // Enum.Parse, which is case-sensitive and throws ArgumentException for an
                    // unknown name.
                    if (jsonElement.ValueKind == JsonValueKind.Number)
                    {
                        int numValue = jsonElement.GetInt32();

                        if (!Enum.IsDefined(memberType, numValue))
                        {
                            throw new JsonException($"The enum value ({numValue}) for given Enumeration ({memberType.Name}) does not exist.");
                        }

                        memberValue = Enum.ToObject(memberType, numValue);
                    }
                    else
                    {
                        memberValue = Enum.Parse(memberType, jsonElement.GetString());
                    }
                }
                else
                {
                    // Any other type, including complex types, fails here and is reported by
                    // ApplyJsonElement as a 400 for that property.
                    throw new JsonException("Unsupported member type!");
                }
            }

            // The skip flag is true only in the year-1 date cases above.
            return (memberValue, valueAssigningSkipped);
        }
    }
}
