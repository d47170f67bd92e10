/*
 * Drives the Enabled (or Visible) property of arbitrary objects from bit masks, setting the
 * property through reflection. MaskedControlInfo ties one object to its own mask and turns the
 * property on when any of its bits is in the mask passed in. MaskedControls keeps a list in which
 * an object's position is its bit, so index i answers to 1L << i, and it caches each object's
 * property. Setting or extending the list switches every object off, and bits in PermanentMask are
 * always forced off.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TORRITIX
{
    public class MaskedControlInfo
    {
        private object maskedObject;
        private PropertyInfo propertyInfo;
        private long mask;
        private string nameProperty = "Enabled";

        public MaskedControlInfo(object obj, long m)
        {
            maskedObject = obj;

            Type objType = obj.GetType();

            // The property is matched case-insensitively among public instance properties of the
            // object's runtime type.
            propertyInfo = objType.GetProperty(nameProperty, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);

            mask = m;
        }

        public void SetMask(long m)
        {
           // True when the two masks share any bit. For example, a stored mask of 0b101 and m =
           // 0b100 give 4 > 0, so the property becomes true.
           if((mask&m) > 0) 
            {
                propertyInfo.SetValue(maskedObject, true);
            } else
            {
                propertyInfo.SetValue(maskedObject, false);
            }
        }
    }

    public class MaskedControls
    {
        private string mvarNameProperty = "Enabled";
        private PropertyInfo[] mvarMaskedPropertyInfo;
        private object[] mvarListMaskedControls;
        private long mvarPermanentMask = 0;
        public MaskedControls()
        {
         }

        public long PermanentMask
        {
            get { return mvarPermanentMask; }
            set { mvarPermanentMask = value; }
        }
       
        /// <summary>
        /// Passing true switches the target property to Visible. It must be chosen here, because
        /// property lookups happen when the list is set.
        /// </summary>
        public MaskedControls(bool visibleproperty)
        {
            if (visibleproperty) 
            {
                mvarNameProperty = "Visible";
            }
        }

        /// <summary>
        /// Appends objects after the existing ones, so they take the next bits: with 3 objects
        /// already held, two new ones get bits 3 and 4. The list must have been set first, since
        /// the lengths of both current arrays are read. Null entries keep a null property slot and
        /// are skipped later.
        /// </summary>
        public void AddMaskedControls(object[] objects)
        {
            object[] maskedcontrols = new object[mvarListMaskedControls.Length+ objects.Length];
            PropertyInfo[] maskedInfo = new PropertyInfo[mvarListMaskedControls.Length + objects.Length];


            mvarListMaskedControls.CopyTo(maskedcontrols, 0);
            objects.CopyTo(maskedcontrols, mvarListMaskedControls.Length);

            mvarMaskedPropertyInfo.CopyTo(maskedInfo, 0); 
            for(int i=0; i<objects.Length;i++)
            {
                if(objects[i] != null) 
                {
                    Type objType = objects[i].GetType();

                    // The offset places each new object's property beside its object in the
                    // combined array.
                    maskedInfo[i + mvarMaskedPropertyInfo.Length] = objType.GetProperty(mvarNameProperty, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);
                }
            }
            mvarListMaskedControls = maskedcontrols;
            mvarMaskedPropertyInfo = maskedInfo;

            // Like the setter, this leaves every held object switched off until the next
            // MaskControls call.
            MaskControls(0);
        }

        /// <summary>
        /// Sets one bit per list position, null entries included. For 3 positions the result is 1 +
        /// 2 + 4 = 7.
        /// </summary>
        public long GetFullMask()
        {
            long fullmask = 0;
            for (int i = 0; i < mvarListMaskedControls.Length; i++)
            {
                fullmask += 1L << i;
            }
            return fullmask;
        }

        /// <summary>
        /// Write-only. Assigning a new array rebuilds the property cache from scratch and switches
        /// every object off.
        /// </summary>
        public object[] ListMaskedControls
        {
            set
            {
                mvarListMaskedControls = value;
                mvarMaskedPropertyInfo = new PropertyInfo[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] != null)
                    {
                        Type objType = value[i].GetType();
                        mvarMaskedPropertyInfo[i] = objType.GetProperty(mvarNameProperty, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);
                    }
                    else
                    {
                        mvarMaskedPropertyInfo[i] = null;
                    }
                }
                MaskControls(0);
            }
        }
        public virtual void MaskControls(long mask)
        {
            // Permanent bits are cleared before applying. For example, a mask of 0b111 with
            // PermanentMask 0b010 becomes 0b101, so index 1 is set false.
            mask &= ~mvarPermanentMask;
            if (mvarListMaskedControls != null)
            {
                for (int i = 0; i < mvarListMaskedControls.Length; i++)
                {
                    // Objects without a matching property, and null entries, are skipped.
                    if (mvarMaskedPropertyInfo[i] != null)
                    {
                        mvarMaskedPropertyInfo[i].SetValue(mvarListMaskedControls[i], (mask & (1L << i)) > 0, null);
                    }
                }
            }
        }
    }
}
