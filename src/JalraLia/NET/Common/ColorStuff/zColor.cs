using System;
using Color = System.Windows.Media.Color;
using JalraLia.NET.Common.ViewModel.BindableBase;
using Newtonsoft.Json;

namespace JalraLia.NET.Common.ColorStuff
{
    /// <summary>
    /// An ARGB colour whose channels can be edited and bound. ToString gives "#AARRGGBB", the form
    /// that WPF's ColorConverter reads back. JSON stores the four channels.
    /// </summary>
    [Serializable]
    public class zColor : ZBindableBase
    {
        private byte _a;
        private byte _r;
        private byte _g;
        private byte _b;

        public byte A
        {
            get => _a;
            set => SetProperty(ref _a, value);
        }

        public byte R
        {
            get => _r;
            set => SetProperty(ref _r, value);
        }

        public byte G
        {
            get => _g;
            set => SetProperty(ref _g, value);
        }

        public byte B
        {
            get => _b;
            set => SetProperty(ref _b, value);
        }

        public zColor(Color color) : this(color.A, color.R, color.G, color.B)
        {
        }

        [JsonConstructor]
        public zColor(byte a, byte r, byte g, byte b)
        {
            _a = a;
            _r = r;
            _g = g;
            _b = b;
        }

        public override string ToString()
        {
            return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
        }
    }
}
