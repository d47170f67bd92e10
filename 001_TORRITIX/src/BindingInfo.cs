/*
 * Links one public property of an object to a database value. The constructor resolves the
 * property by name, SetValue writes a value from a data source into it with type conversion, and
 * GetValue reads it back. A binding whose object is null or lacks the property stays disabled, and
 * both methods then do nothing. DbType and ReadOnly are only stored here for callers to use.
 */
using System;
using System.Reflection;
using System.Data;

namespace TORRITIX
{
    /// <summary>
    /// BindingInfo holds information for one binding
    /// </summary>
    public class BindingInfo
    {
        /// <summary>
        /// True only when the instance is non-null and a matching public instance property was
        /// found.
        /// </summary>
        private bool mvarEnabled;
        private object mvarInstance;
        private PropertyInfo mvarPropertyInfo;
        private bool readOnly;
        private DbType dbType;


        /// <summary>
        /// Connection from sql Query instance (instance) property (prpname) to the field with name: fieldName
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="prpname"></param>
        public BindingInfo(object ctrl, string prpname)
        {
            Initialize(ctrl, prpname);
            // This form has no DbType argument, so DbType keeps its default value and the binding
            // is marked read-only.
            ReadOnly = true;
        }
        public BindingInfo(object ctrl, string prpname, DbType dbt)
        {
            Initialize(ctrl, prpname);
            DbType = dbt;
            ReadOnly = false;
        }
        public BindingInfo(object ctrl, string prpname, DbType dbt, bool _readonly)
        {
            Initialize(ctrl, prpname);
            DbType = dbt;
            ReadOnly = _readonly;
        }


        public object Instance
        {
            get { return mvarInstance; }
        }
        public PropertyInfo PropertyInfo
        {
            get { return mvarPropertyInfo; }
        }
        public bool Enabled
        {
            get { return mvarEnabled; }
        }
        public DbType DbType { get => dbType; set => dbType = value; }
        public bool ReadOnly { get => readOnly; set => readOnly = value; }

        private void Initialize(object ctrl, string prpname)
        {
            if (ctrl != null)
            {
                Type tp = ctrl.GetType();
                mvarInstance = ctrl;
                // The name must match exactly, including case, and static or non-public properties
                // are not found.
                mvarPropertyInfo = tp.GetProperty(prpname, BindingFlags.Instance | BindingFlags.Public);
                if (mvarPropertyInfo != null)
                {
                    mvarEnabled = true;
                }
            }
        }
        /// <summary>
        /// Set the value od property 
        /// </summary>
        /// <param name="srcobj"></param>
        public bool SetValue(object srcobj)
        {
            if (mvarEnabled)
            {
                object obj = null;
                // DBNull and null are treated alike and go to the null branch below.
                if (srcobj != DBNull.Value && srcobj != (object)null)
                {
                    // A nullable property never matches its source type exactly: with an int?
                    // property and a long source of 5 the types differ, the target becomes int and
                    // the conversion gives 5. A long of 3000000000 would throw OverflowException
                    // out of this method, and a source of another type that is not IConvertible
                    // leaves obj null so false is returned.
                    if (srcobj.GetType() != mvarPropertyInfo.PropertyType)
                    {
                        if (srcobj is IConvertible)
                        {
                            // A nullable property takes its underlying type, an enum its number.
                            Type target = Nullable.GetUnderlyingType(mvarPropertyInfo.PropertyType) ?? mvarPropertyInfo.PropertyType;
                            obj = target.IsEnum ? Enum.ToObject(target, srcobj) : Convert.ChangeType(srcobj, target);
                        }
                    }
                    else
                    {
                        obj = srcobj;
                    }
                    if (obj != null)
                    {
                        mvarPropertyInfo.SetValue(mvarInstance, obj, null);
                        return true;
                    }
                }
                else
                {
                    // Null can only be assigned to a reference or Nullable property; for a plain
                    // int property a DBNull returns false and the old value stays.
                    if (!mvarPropertyInfo.PropertyType.IsValueType ||
                        Nullable.GetUnderlyingType(mvarPropertyInfo.PropertyType) != null)
                    {
                        mvarPropertyInfo.SetValue(mvarInstance, null, null);
                        return true;
                    }
                }
            }
            // False means nothing was written, because the binding is disabled or the value could
            // not be converted or assigned.
            return false;
        }
        /// <summary>
        /// Reads the value of property
        /// </summary>
        /// <returns></returns>
        public object GetValue()
        {
            if (mvarEnabled)
            {
                if (mvarPropertyInfo.CanRead)
                {
                    return mvarPropertyInfo.GetValue(mvarInstance, (object[])null);
                }
                // A null result is also what a disabled binding or a property without a getter
                // returns, so it does not always mean the property holds null.
                return null;
            }
            return null;
        }
    }
}
