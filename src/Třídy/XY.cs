/*
 * Integer grid coordinate with a helper that steps it in one of eight directions, optionally
 * within bounds.
 */
namespace Projekt.Třídy
{
    public struct XY
    {

        public int X
        {
            get;
            set;
        }

        public int Y
        {
            get;
            set;
        }

        /// <summary>
        /// Chains to the default constructor so the struct's backing fields are assigned before the
        /// property setters run.
        /// </summary>
        public XY(int X, int Y)
            : this()
        {
            this.X = X;
            this.Y = Y;
        }

        public enum Směr
        {
            Vlevo,
            VlevoNahoru,
            Nahoru,
            VpravoNahoru,
            Vpravo,
            VpravoDolů,
            Dolů,
            VlevoDolů
        }

        /// <summary>
        /// Returns the point moved počet cells toward směr, or null if it leaves any given
        /// inclusive bound; Nahoru lowers Y. For example, (2,0) moved VpravoNahoru with minY 0
        /// gives (3,-1), which is below minY, so the result is null.
        /// </summary>
        public XY? Posun(Směr směr, int počet = 1, int? minX = null, int? minY = null, int? maxX = null, int? maxY = null)
        {
            // A copy of this struct, so the original point is left unchanged.
            XY cíl = this;
            switch (směr)
            {
                case Směr.Vlevo: cíl.X -= počet; break;
                case Směr.VlevoNahoru: cíl.X -= počet; cíl.Y -= počet; break;
                case Směr.Nahoru: cíl.Y -= počet; break;
                case Směr.VpravoNahoru: cíl.X += počet; cíl.Y -= počet; break;
                case Směr.Vpravo: cíl.X += počet; break;
                case Směr.VpravoDolů: cíl.X += počet; cíl.Y += počet; break;
                case Směr.Dolů: cíl.Y += počet; break;
                case Směr.VlevoDolů: cíl.X -= počet; cíl.Y += počet; break;
            }

            if ((minX != null && cíl.X < minX) ||
                (maxX != null && cíl.X > maxX) ||
                (minY != null && cíl.Y < minY) ||
                (maxY != null && cíl.Y > maxY))
            {
                return null;
            }

            return cíl;
        }

        public override string ToString()
        {
            return X + "," + Y;
        }

    }

}
