/*
 * Pairs an index with a subindex, both starting at zero.
 */
namespace PCtool_ELMEREX
{
    public class CANopen_PDO
    {
        public int index = 0;
        public int subindex = 0;
    }
}
