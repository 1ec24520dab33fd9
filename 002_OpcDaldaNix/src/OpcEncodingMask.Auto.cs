namespace Opc.DaldaNix
{
    public partial class OpcEncodingMask
    {
        /// <summary>
        /// Created on first read and cached, like the default mask.
        /// </summary>
        private static volatile OpcEncodingMask defaultAutoMask;

        /// <summary>
        /// Returns the default automatic encoding mask: the 32 bit mask of a structure with
        /// optional fields, whose bits are assigned to the optional fields in their order.
        /// </summary>
        public static OpcEncodingMask DefaultAuto
        {
            get
            {
                if (defaultAutoMask == null)
                {
                    defaultAutoMask = new OpcEncodingMask(OpcEncodingMaskKind.Auto, 32);
                }

                return defaultAutoMask;
            }
        }
    }
}
