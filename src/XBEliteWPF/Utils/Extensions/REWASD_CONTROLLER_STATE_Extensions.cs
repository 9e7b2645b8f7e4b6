/*
 * Serializes one remap block's controller state into a fixed 128-byte buffer and reads it back.
 * The physical device type chooses the keyboard, mouse, consumer or gamepad view. GetBytes writes
 * only the view that matches the type, while FillWithBytes fills all four views from the same
 * bytes.
 */
using System;

using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Utils.Extensions
{
    public static class REWASD_CONTROLLER_STATE_Extensions
    {
        private const int HID_REMAP_SIZE = 128;

        /// <summary>
        /// Physical types that select a non-gamepad view. Any other value, including 0, selects the
        /// gamepad view.
        /// </summary>
        private const uint PHYSICAL_TYPE_KEYBOARD = 0x80000000u;
        private const uint PHYSICAL_TYPE_MOUSE = 0x80000001u;
        private const uint PHYSICAL_TYPE_CONSUMER = 0x80000002u;
        private const uint PHYSICAL_TYPE_CONSUMER_EXTRA = 0x80000003u;
        private const uint PHYSICAL_TYPE_KEYBOARD_EXTRA = 0x0FFFFFFDu;
        private const uint PHYSICAL_TYPE_MOUSE_EXTRA = 0x0FFFFFFEu;

        /// <summary>
        /// The six listed values pick the consumer, mouse or keyboard view, and anything else picks
        /// the gamepad view. For example, 0x80000001 serializes Mouse. Bytes past the view stay
        /// zero, and a view longer than 128 bytes makes BlockCopy throw.
        /// </summary>
        public static byte[] GetBytes(this BelsaZo.REWASD_CONTROLLER_STATE instance, uint type)
        {
            byte[] result = new byte[HID_REMAP_SIZE];

            byte[] resultPart = null;

            if (type != PHYSICAL_TYPE_KEYBOARD && 
                type != PHYSICAL_TYPE_MOUSE && 
                type != PHYSICAL_TYPE_CONSUMER && 
                type != PHYSICAL_TYPE_CONSUMER_EXTRA && 
                type != PHYSICAL_TYPE_KEYBOARD_EXTRA && 
                type != PHYSICAL_TYPE_MOUSE_EXTRA)
            {
                resultPart = instance.Gamepad.ObjectToByteArray();
                Buffer.BlockCopy(resultPart, 0, result, 0, resultPart.Length);
            }
            else if (type == PHYSICAL_TYPE_CONSUMER || 
                     type == PHYSICAL_TYPE_CONSUMER_EXTRA)
            {
                resultPart = instance.Consumer.ObjectToByteArray();
                Buffer.BlockCopy(resultPart, 0, result, 0, resultPart.Length);
            }
            else if (type == PHYSICAL_TYPE_MOUSE || 
                     type == PHYSICAL_TYPE_MOUSE_EXTRA)
            {
                resultPart = instance.Mouse.ObjectToByteArray();
                Buffer.BlockCopy(resultPart, 0, result, 0, resultPart.Length);
            }
            else
            {
                // Only PHYSICAL_TYPE_KEYBOARD and PHYSICAL_TYPE_KEYBOARD_EXTRA reach this branch.
                resultPart = instance.Keyboard.ObjectToByteArray();
                Buffer.BlockCopy(resultPart, 0, result, 0, resultPart.Length);
            }

            return result;
        }

        /// <summary>
        /// Every view is marshalled from the same bytes, so they overlap like a union. The caller
        /// decides which view holds the data. The state is a struct, so it is filled through ref.
        /// </summary>
        public static void FillWithBytes(this ref BelsaZo.REWASD_CONTROLLER_STATE instance, byte[] bytes)
        {
            instance.Gamepad = bytes.ByteArrayToStructure<BelsaZo.REWASD_CONTROLLER_STATE_Gamepad>();
            instance.Keyboard = bytes.ByteArrayToStructure<BelsaZo.REWASD_CONTROLLER_STATE_Keyboard>();
            instance.Mouse = bytes.ByteArrayToStructure<BelsaZo.REWASD_CONTROLLER_STATE_Mouse>();
            instance.Consumer = bytes.ByteArrayToStructure<BelsaZo.REWASD_CONTROLLER_STATE_Consumer>();
        }
    }
}
