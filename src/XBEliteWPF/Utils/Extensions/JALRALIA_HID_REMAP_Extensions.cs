/*
 * Converts a kernel remap struct to and from a fixed 128-byte block. GetBytes serializes just one
 * of its four views, chosen by controller type, to the start of the block. DeepClone passes that
 * block to the struct's byte-array constructor, and FillWithBytes reads every view back from one
 * array.
 */
using BelsaZo;
using XBEliteWPF.Utils.XBUtilModel;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class JALRALIA_HID_REMAP_Extensions
    {
        /// <summary>
        /// The copy is built only from the view that controllerType picks, not from all four views.
        /// </summary>
        public static JALRALIA_KERNEL_REMAP DeepClone(this JALRALIA_KERNEL_REMAP toClone, ControllerTypeEnum controllerType)
        {
            return new JALRALIA_KERNEL_REMAP(toClone.GetBytes(controllerType));
        }

        public static byte[] GetBytes(this JALRALIA_KERNEL_REMAP instance, ControllerTypeEnum controllerType)
        {
            // Bytes past the serialized view stay zero, and a controller type that matches no
            // branch returns all 128 bytes as zero.
            byte[] bytes = new byte[128];

            // Branches are checked in order and only the first match is copied. BlockCopy throws
            // if a view serializes to more than 128 bytes.
            if (controllerType.IsGamepad())
            {
                byte[] gpBytes = XBUtils.ObjectToByteArray(instance.Gamepad);
                System.Buffer.BlockCopy(gpBytes, 0, bytes, 0, gpBytes.Length);
            }
            else if (controllerType.IsKeyboardStandartOrSystem())
            {
                byte[] gpBytes = XBUtils.ObjectToByteArray(instance.Keyboard);
                System.Buffer.BlockCopy(gpBytes, 0, bytes, 0, gpBytes.Length);
            }
            else if (controllerType.IsMouse())
            {
                byte[] gpBytes = XBUtils.ObjectToByteArray(instance.Mouse);
                System.Buffer.BlockCopy(gpBytes, 0, bytes, 0, gpBytes.Length);
            }
            else if (controllerType.IsConsumer())
            {
                byte[] gpBytes = XBUtils.ObjectToByteArray(instance.Consumer);
                System.Buffer.BlockCopy(gpBytes, 0, bytes, 0, gpBytes.Length);
            }

            return bytes;
        }

        /// <summary>
        /// Every view is read from the same buffer, so all four overlay one block rather than
        /// holding separate data. The remap is a struct, so it is filled through ref.
        /// </summary>
        public static void FillWithBytes(this ref JALRALIA_KERNEL_REMAP instance, byte[] bytes)
        {
            instance.Gamepad = XBUtils.ByteArrayToStructure<JALRALIA_KERNEL_REMAP_Gamepad>(bytes);
            instance.Keyboard = XBUtils.ByteArrayToStructure<JALRALIA_KERNEL_REMAP_Keyboard>(bytes);
            instance.Mouse = XBUtils.ByteArrayToStructure<JALRALIA_KERNEL_REMAP_Mouse>(bytes);
            instance.Consumer = XBUtils.ByteArrayToStructure<JALRALIA_KERNEL_REMAP_Consumer>(bytes);
        }
    }
}
