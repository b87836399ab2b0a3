/*
 * Reads typed fields from a JSONObject through one Serialize overload per type, each taking a
 * field name and a ref target. A reader overload returns false and leaves the target untouched
 * when the data is null, the field is absent or null, or its JSON type does not match. On success
 * it writes the converted value and returns true. The Read helpers rely on this by seeding the
 * target with a default, so a missing or mistyped field yields that default. Instances come only
 * through subclasses, because the constructor is protected.
 */
using System;

namespace Game.UtilityExtension
{

    /// <summary>
    /// CJSONSerializer 类是所有序列化类的基类
    /// JSON 核心还是使用的 JSONObject
    /// </summary>
    public abstract class CJSONSerializer
    {
        /// <summary>
        /// The JSON object that fields are read from; when it is null, every read fails.
        /// </summary>
        protected JSONObject m_data;
       
        public abstract bool Serialize(String sFieldName, ref JSONObject value);
        public abstract bool Serialize(String sFieldName, ref String value);
        public abstract bool Serialize(String sFieldName, ref double value);
        public abstract bool Serialize(String sFieldName, ref Int64 value);
        public abstract bool Serialize(String sFieldName, ref float value);
        public abstract bool Serialize(String sFieldName, ref Int32 value);
        public abstract bool Serialize(String sFieldName, ref bool value);
    }

    /// <summary>
    /// 从 Json 串中读取数据
    /// </summary>
    public class CJSONSerializerReader : CJSONSerializer
    {
        protected CJSONSerializerReader(JSONObject json)
        {
            this.m_data = json;
        }

        public override bool Serialize(String sFieldName, ref JSONObject value)
        {
            JSONObject fieldValue = null;
            if (!_GetField(sFieldName, ref fieldValue)) return false;
            // Objects and arrays both count as a match, while a string, number or bool field is
            // rejected.
            if (fieldValue.type != JSONObject.Type.OBJECT && fieldValue.type != JSONObject.Type.ARRAY)
            {
                return false;
            }
            value = fieldValue;
            return true;
        }
        public override bool Serialize(String sFieldName, ref String value)
        {
            JSONObject fieldValue = null;
            if (!_GetField(sFieldName, ref fieldValue)) return false;
            if (fieldValue.type != JSONObject.Type.STRING) return false;
            value = fieldValue.str;
            return true;
        }
        public override bool Serialize(String sFieldName, ref double value)
        {
            JSONObject fieldValue = null;
            if (!_GetField(sFieldName, ref fieldValue)) return false;
            if (fieldValue.type != JSONObject.Type.NUMBER)
            {
                return false;
            }
            value = fieldValue.n;
            return true;
        }
        public override bool Serialize(String sFieldName, ref Int64 value)
        {
            JSONObject fieldValue = null;
            if (!_GetField(sFieldName, ref fieldValue)) return false;
            if (fieldValue.type != JSONObject.Type.NUMBER)
            {
                return false;
            }
            // The cast truncates toward zero, so 3.9 becomes 3 and -3.9 becomes -3.
            value = (Int64)fieldValue.n;
            return true;
        }
        public override bool Serialize(String sFieldName, ref float value)
        {
            JSONObject fieldValue = null;
            if (!_GetField(sFieldName, ref fieldValue)) return false;
            if (fieldValue.type != JSONObject.Type.NUMBER)
            {
                return false;
            }
            value = (float)fieldValue.n;
            return true;
        }
        public override bool Serialize(String sFieldName, ref Int32 value)
        {
            JSONObject fieldValue = null;
            if (!_GetField(sFieldName, ref fieldValue)) return false;
            if (fieldValue.type != JSONObject.Type.NUMBER)
            {
                return false;
            }
            // Truncates in the same way as the Int64 overload, so 2.7 becomes 2.
            value = (Int32)fieldValue.n;
            return true;
        }
        public override bool Serialize(String sFieldName, ref bool value)
        {
            JSONObject fieldValue = null;
            if (!_GetField(sFieldName, ref fieldValue)) return false;
            if (fieldValue.type != JSONObject.Type.BOOL)
            {
                return false;
            }
            value = fieldValue.b;
            return true;
        }

        /// <summary>
        /// Succeeds only if the data exists, contains the field and the stored value is non-null;
        /// json is left unchanged when the data is null or the field is absent.
        /// </summary>
        protected bool _GetField(String sFieldName, ref JSONObject json)
        {
            if (null == this.m_data)
            {
                return false;
            }
            if (!this.m_data.HasField(sFieldName))
            {
                return false;
            }
            json = this.m_data.GetField(sFieldName);
            if (null == json)
            {
                return false;
            }
            return true;
        }

        public JSONObject ReadObject(String sFieldName)
        {
            // Starts from a fresh empty JSONObject, so callers get that empty object rather than
            // null when the field is missing or is not an object or array.
            JSONObject value = new JSONObject();
            this.Serialize(sFieldName, ref value);
            return value;
        }
        public String ReadString(String sFieldName, String defaultValue)
        {
            // The default survives whenever Serialize fails, so ReadString("name", "none") on data
            // without a string name field returns "none".
            String value = defaultValue;
            this.Serialize(sFieldName, ref value);
            return value;
        }
        public Int64 ReadLong(String sFieldName, Int64 defaultValue)
        {
            Int64 value = defaultValue;
            this.Serialize(sFieldName, ref value);
            return value;
        }
        public float ReadFloat(String sFieldName, float defaultValue)
        {
            float value = defaultValue;
            this.Serialize(sFieldName, ref value);
            return value;
        }
        public Int32 ReadInteger(String sFieldName, Int32 defaultValue)
        {
            // A number field of 5.8 gives 5 here, while a string field "5" gives the default,
            // since only NUMBER values are accepted.
            Int32 value = defaultValue;
            this.Serialize(sFieldName, ref value);
            return value;
        }
        public bool ReadBoolean(String sFieldName, bool defaultValue)
        {
            bool value = defaultValue;
            this.Serialize(sFieldName, ref value);
            return value;
        }

    } // end of CJSONSerializerReader
} // end of Game.UtilityExtension
