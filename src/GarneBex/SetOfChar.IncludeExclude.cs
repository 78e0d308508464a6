namespace GarneBex
{
    public partial class SetOfChar
    {
        public void Include(char aChar)
        {
            if (!this.Contains(aChar))
                fChars = fChars + aChar;
        }

        /// <summary>
        /// Removes every occurrence, as a string taken as is may hold repeated characters.
        /// </summary>
        public void Exclude(char aChar)
        {
            fChars = fChars.Replace(aChar.ToString(), "");
        }
    }
}
