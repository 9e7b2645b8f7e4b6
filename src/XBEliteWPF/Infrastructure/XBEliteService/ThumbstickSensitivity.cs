/*
 * Describes a named four-point thumbstick response curve and exposes those points as bindable
 * coordinates. The constructors copy the same point list into both the horizontal and vertical
 * axes of a JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE. X1–X4, Y1–Y4, the equality check and
 * Clone read only the horizontal points. Replacing Deflection raises the change notifications for
 * the eight coordinates, since they have no backing fields of their own.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.ViewModel.BindableBase;
using System.Linq;
using XBEliteWPF.Utils.Wrappers;

namespace XBEliteWPF.Infrastructure.XBEliteService
{
    public class ThumbstickSensitivity : ZBindableBase
    {
        private string _name;
        private Localizable _localizedName;
        private bool _isLicensingDependant;
        private JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE _deflection;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        public Localizable LocalizedName
        {
            get => _localizedName;
            set => SetProperty(ref _localizedName, value);
        }
        public bool IsLicensingDependant
        {
            get => _isLicensingDependant;
            set => SetProperty(ref _isLicensingDependant, value);
        }
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE Deflection
        {
            get => _deflection;
            set
            {
                // The coordinates are computed from Deflection and have no setters, so they are
                // announced here whenever SetProperty reports a change; otherwise bindings on them
                // would keep stale values.
                if (SetProperty(ref _deflection, value))
                {
                    OnPropertyChanged(nameof(X1));
                    OnPropertyChanged(nameof(X2));
                    OnPropertyChanged(nameof(X3));
                    OnPropertyChanged(nameof(X4));

                    OnPropertyChanged(nameof(Y1));
                    OnPropertyChanged(nameof(Y2));
                    OnPropertyChanged(nameof(Y3));
                    OnPropertyChanged(nameof(Y4));
                }
            }
        }

        /// <summary>
        /// X is the stick travel and Y the resulting value of each horizontal point; the vertical
        /// points are not read by these properties.
        /// </summary>
        public double X1 => Deflection.HorizontalPoint[0].TravelDistance;
        public double Y1 => Deflection.HorizontalPoint[0].NewValue;
        public double X2 => Deflection.HorizontalPoint[1].TravelDistance;
        public double Y2 => Deflection.HorizontalPoint[1].NewValue;
        public double X3 => Deflection.HorizontalPoint[2].TravelDistance;
        public double Y3 => Deflection.HorizontalPoint[2].NewValue;
        public double X4 => Deflection.HorizontalPoint[3].TravelDistance;
        public double Y4 => Deflection.HorizontalPoint[3].NewValue;

        /// <summary>
        /// Compares the untranslated Name exactly and case-sensitively, so the result does not
        /// depend on the display language.
        /// </summary>
        public bool IsCustom => Name == "Custom";

        /// <summary>
        /// Two-point shorthand: each point is used twice, giving (x1,y1),(x1,y1),(x2,y2),(x2,y2);
        /// for example 10,20,80,90 yields X1 = X2 = 10 and X3 = X4 = 80.
        /// </summary>
        public ThumbstickSensitivity(string name, Localizable localizedName, ushort x1, ushort y1, ushort x2, ushort y2, bool isLicensingDependant = false) : this(name, localizedName, x1, y1, x1, y1, x2, y2, x2, y2, isLicensingDependant)
        {
        }

        /// <summary>
        /// Both axes get identical points. Deflection is set through its property, so the
        /// coordinate notifications fire once during construction.
        /// </summary>
        public ThumbstickSensitivity(string name, Localizable localizedName, ushort x1, ushort y1, ushort x2, ushort y2, ushort x3, ushort y3, ushort x4, ushort y4, bool isLicensingDependant = false)
        {
            _name = name;
            _isLicensingDependant = isLicensingDependant;
            _localizedName = localizedName;
            Deflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(new BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION
            {
                HorizontalPoint = new []
                {
                    new BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT
                    {
                        TravelDistance = x1,
                        NewValue = y1
                    },
                    new BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT
                    {
                        TravelDistance = x2,
                        NewValue = y2
                    },
                    new BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT
                    {
                        TravelDistance = x3,
                        NewValue = y3
                    },
                    new BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT
                    {
                        TravelDistance = x4,
                        NewValue = y4
                    }
                },
                VerticalPoint = new []
                {
                    new BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT
                    {
                        TravelDistance = x1,
                        NewValue = y1
                    },
                    new BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT
                    {
                        TravelDistance = x2,
                        NewValue = y2
                    },
                    new BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT
                    {
                        TravelDistance = x3,
                        NewValue = y3
                    },
                    new BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT
                    {
                        TravelDistance = x4,
                        NewValue = y4
                    }
                }
            });
        }

        public override string ToString()
        {
            // A null LocalizedName makes this throw.
            return LocalizedName.Value;
        }

        /// <summary>
        /// Returns false for null; otherwise compares only the horizontal point sequences, element
        /// by element with the point type's default equality, so vertical points and names play no
        /// part.
        /// </summary>
        public bool CheckEqualsForDeflection(JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE value)
        {
            if (value == null)
            {
                return false;
            }

            var result1 = value.HorizontalPoint.SequenceEqual(Deflection.HorizontalPoint);

            if (result1)
            {
                return true;
            }

            return false;
        }

        public ThumbstickSensitivity Clone()
        {
            // The ushort casts only satisfy the constructor; the object initializer then replaces
            // Deflection with a clone of the current one, so all four points of both axes come
            // from Deflection.Clone() rather than from X1–Y2.
            var td = new ThumbstickSensitivity(Name, LocalizedName, (ushort)X1, (ushort)Y1, (ushort)X2, (ushort)Y2, IsLicensingDependant)
            {
                Deflection = Deflection.Clone()
            };

            return td;
        }
    }
}
