/*
 * Internal enum that names the two byte orders, little-endian and big-endian.
 */
namespace Opc.DaldaNix
{
    enum BitOrder
    {
        LittleEndian,
        BigEndian
    }
}
