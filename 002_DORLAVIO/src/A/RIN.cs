/*
 * Assembly-level attribute that captures a string, an integer and a boolean at construction and
 * exposes them through read-only properties.
 */
namespace A {
    /// <summary>
    /// AllowMultiple is left at its default of false, so an assembly can carry at most one of
    /// these.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class RIN : System.Attribute {
        private string name;
        private bool flag;
        private int number;
        /// <summary>
        /// Arguments come in the order name, number, flag.
        /// </summary>
        public RIN(string nameValue, int numberValue, bool flagValue) {
            this.name = nameValue;
            this.number = numberValue;
            this.flag = flagValue;
        }
        public string Name {
            get { return this.name; }
        }
        public bool Flag {
            get { return this.flag; }
        }
        public int Number {
            get { return this.number; }
        }
    }
}
