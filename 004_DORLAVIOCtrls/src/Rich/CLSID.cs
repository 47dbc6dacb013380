/*
 * Holds a class identifier as one int, two shorts and eight bytes, laid out in declared order like
 * a GUID.
 */
namespace DORLAVIO.Ctrls.Rich {
	public struct CLSID {
		public int    a;
		public short  b;
		public short  c;
		public byte   d;
		public byte   e;
		public byte   f;
		public byte   g;
		public byte   h;
		public byte   i;
		public byte   j;
		public byte   k;
	}
}
