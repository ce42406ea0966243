/*
 * Inputs for RadialArcUtil.GetPredictedRadialArc: E and the K-versus-I comparison choose the
 * starting course, while A, C, G and S set segment lengths. Fields are public; the eight-argument
 * constructor assigns them in declared order.
 */
namespace TachoGraphApp.ViewModels.QUARIREXCounterAlgo
{
    public class RadialArcParameters
    {
        public long A;
        public long C;
        public int E;
        public long G;
        public long I;
        public long K;
        public long M;
        public long S;
        public RadialArcParameters()
        {
        }
        public RadialArcParameters(long A, long C, int E, long G, long I, long K, long M, long S)
        {
            this.A = A;
            this.C = C;
            this.E = E;
            this.G = G;
            this.I = I;
            this.K = K;
            this.M = M;
            this.S = S;
        }

    }
}
