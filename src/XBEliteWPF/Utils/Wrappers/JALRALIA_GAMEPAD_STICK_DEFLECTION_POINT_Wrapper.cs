/*
 * Bindable wrapper around one deflection point that keeps the wrapped point's TravelDistance and
 * NewValue in step with its own properties. The setters write to WrappedDeflectionPoint only when
 * SetProperty reports a change. Only these two properties are opted in for JSON. Clone, ordering
 * and equality all work on the two values.
 */
using System.Xml.Serialization;
using reWASDCommon.Infrastructure;
using JalraLia.NET.Common.ViewModel.BindableBase;
using BelsaZo;
using System;
using Newtonsoft.Json;

namespace XBEliteWPF.Utils.Wrappers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper : ZBindableBase, IEquatable<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper>, IComparable<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>
    {
        /// <summary>
        /// Receives each changed value from the property setters, so it mirrors the bindable state.
        /// </summary>
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT WrappedDeflectionPoint;

        private ushort _travelDistance;

        [JsonProperty("TravelDistance")]
        public ushort TravelDistance
        {
            get { return _travelDistance; }
            set
            {
                // Writes through only on change; setting the same value again leaves the wrapped
                // point untouched.
                if (SetProperty(ref _travelDistance, value))
                {
                    WrappedDeflectionPoint.TravelDistance = value;
                }
            }
        }

        private ushort _newValue;

        [JsonProperty("NewValue")]
        public ushort NewValue
        {
            get { return _newValue; }
            set
            {
                if (SetProperty(ref _newValue, value))
                {
                    WrappedDeflectionPoint.NewValue = value;
                }
            }
        }

        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper()
        {

        }

        /// <summary>
        /// Assigning the point's own values back through the setters raises change notification for
        /// nonzero values and writes the same value back. A zero leaves the backing field at its
        /// default without a write.
        /// </summary>
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper(JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT wrapItem)
        {
            WrappedDeflectionPoint = wrapItem;
            TravelDistance = WrappedDeflectionPoint.TravelDistance;
            NewValue = WrappedDeflectionPoint.NewValue;
        }

        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper Clone()
        {
            // The clone gets a fresh point, and its setters then fill both that point and the
            // clone's fields from this wrapped point rather than from this wrapper's properties.
            JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper clone = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper();
            clone.WrappedDeflectionPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT();
            clone.TravelDistance = WrappedDeflectionPoint.TravelDistance;
            clone.NewValue = WrappedDeflectionPoint.NewValue;
            return clone;
        }

        /// <summary>
        /// Returns -1 when either value is smaller, and this is checked before larger. A point
        /// smaller in one value and larger in the other therefore compares as -1, e.g. (10,50)
        /// against (20,40).
        /// </summary>
        public int CompareTo(JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT other)
        {
            if (TravelDistance < other.TravelDistance || NewValue < other.NewValue)
            {
                return -1;
            }
            else if (TravelDistance > other.TravelDistance || NewValue > other.NewValue)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Two nulls are equal. A null against a non-null is unequal because the lifted comparison
        /// with null is false. Otherwise both values must match.
        /// </summary>
        public bool Equals(JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper x, JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper y)
        {
            if (x != null || y != null)
                return x?.NewValue == y?.NewValue && x?.TravelDistance == y?.TravelDistance;
            return true;
        }

        public bool Equals(JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper other)
        {
            return Equals(this, other);
        }
    }
}
