/*
 * Holds an expanded AES key schedule with room for 60 round-key words, 4 * (14 + 1), plus the
 * round count; MakeClone copies the array into a new key.
 */
namespace GLib
{
    public class AES_KEY 
    {
        public const int AES_ENCRYPT = 1;
        public const int AES_DECRYPT = 0;
        public const int AES_MAXNR = 14;
        public const int AES_BLOCK_SIZE = 16;

        public uint[] rd_key;		// 4 * (AES_MAXNR + 1)
        public int rounds;

	    /// <summary>키 생성자</summary>
	    public AES_KEY() 
        {
            rd_key = new uint[60];
        }
        /// <summary>키 복사</summary>
	    public AES_KEY MakeClone() 
        {
            AES_KEY pKey = new AES_KEY();
            rd_key.CopyTo(pKey.rd_key, 0);
            pKey.rounds = rounds;
            return(pKey);
        }
    } ;
}
