/*
 * Bindable form of a stick deflection curve, kept as two four-slot arrays of point wrappers, one
 * horizontal and one vertical. The converting constructor wraps each point of a deflection
 * structure, and Clone copies the object point by point. Each Is* check builds a blank deflection
 * and seeds it with one kind of default curve. It then overlays this object's points through
 * XBUtils and asks XBUtils whether the result is default or custom.
 */
using System.Xml.Serialization;
using reWASDCommon.Infrastructure;
using JalraLia.NET.Common.ViewModel.BindableBase;
using Newtonsoft.Json;
using BelsaZo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Utils.Wrappers
{
    public class JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE : ZBindableBase
    {
        /// <summary>
        /// Slots stay null until the converting constructor or Clone fills them; the parameterless
        /// constructor leaves them empty.
        /// </summary>
        private JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[] _horizontalPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[4];

        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[] HorizontalPoint
        {
            get { return _horizontalPoint; }
            set { SetProperty(ref _horizontalPoint, value); }
        }

        private JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[] _verticalPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[4];

        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[] VerticalPoint
        {
            get { return _verticalPoint; }
            set { SetProperty(ref _verticalPoint, value); }
        }

        public JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE()
        {

        }

        /// <summary>
        /// Wraps as many points as the source array holds into the four-slot arrays, index by
        /// index.
        /// </summary>
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(JALRALIA_GAMEPAD_STICK_DEFLECTION wrapItem)
        {
            for (int i = 0; i < wrapItem.HorizontalPoint.Length; i++)
            {
                HorizontalPoint[i] = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper(wrapItem.HorizontalPoint[i]);
            }

            for (int i = 0; i < wrapItem.VerticalPoint.Length; i++)
            {
                VerticalPoint[i] = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper(wrapItem.VerticalPoint[i]);
            }
        }

        /// <summary>
        /// Requires every slot to be filled, since each point's own Clone is called; the copy gets
        /// new point wrappers rather than shared ones.
        /// </summary>
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE Clone()
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE clone = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE();
            for (int i = 0; i < HorizontalPoint.Length; i++)
            {
                clone.HorizontalPoint[i] = HorizontalPoint[i].Clone();
            }
            for (int i = 0; i < VerticalPoint.Length; i++)
            {
                clone.VerticalPoint[i] = VerticalPoint[i].Clone();
            }

            return clone;
        }

        public bool IsDefault()
        {
            // Defaults are written first and this object's points are copied over them, so the
            // check judges the bound curve against the default starting state.
            JALRALIA_GAMEPAD_STICK_DEFLECTION deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            XBUtils.SetStickCurveDeflectionDefault(ref deflection);
            XBUtils.CopyStickDeflectionFromBinding(this, ref deflection);

            return XBUtils.IsStickCurveDeflectionDefault(ref deflection);
        }

        public bool IsCustom()
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            XBUtils.SetStickCurveDeflectionDefault(ref deflection);
            XBUtils.CopyStickDeflectionFromBinding(this, ref deflection);

            return XBUtils.IsStickCurveDeflectionCustom(ref deflection);
        }

        /// <summary>
        /// Same pattern, but seeded with the gyro default curve and judged against it.
        /// </summary>
        public bool IsGyroDefault()
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            XBUtils.SetGyroCurveDeflectionDefault(ref deflection);
            XBUtils.CopyStickDeflectionFromBinding(this, ref deflection);

            return XBUtils.IsGyroCurveDeflectionDefault(ref deflection);
        }

        /// <summary>
        /// Same pattern, seeded with and checked against the physical trackpad default curve.
        /// </summary>
        public bool IsPhysicalTrackPadDefault()
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            XBUtils.SetPhysicalTrackPadCurveDeflectionDefault(ref deflection);
            XBUtils.CopyStickDeflectionFromBinding(this, ref deflection);

            return XBUtils.IsPhysicalTrackPadCurveDeflectionDefault(ref deflection);
        }
    }
}
