/*
 * Solves a strictly convex quadratic program with a dual active-set method: it minimizes 0.5·xᵀGx
 * + g0ᵀx subject to CEᵀx + ce0 = 0 and CIᵀx + ci0 ≥ 0, where constraint j is column j of CE or CI.
 * DualOpt keeps all working data in one QPState passed by reference. It factors G in place, starts
 * from the unconstrained minimum, builds J = U⁻¹ and makes every equality active. It then
 * repeatedly picks the most violated inequality and steps toward it, dropping any active
 * inequality whose multiplier reaches zero first. J and the upper-triangular R are updated by
 * plane rotations whenever a constraint enters or leaves.
 */
using System;
using System.Linq;
using RemObjects.Elements.RTL;
using Math = System.Math;

namespace GarneBex
{
    public static partial class DualQP
    {
        const string SQPZero = "Null Hessian matrix";
        const string SQPDegen = "Problem is degenerate";
        const string SQPMatrixDim = "Invalid dimension of matrix \"{0}\": [{1}, {2}] (expected [{3}, {4}])";
        const string SQPMatrixPos = "The Hessian matrix is not positive definite";
        /// <summary>
        /// Used as infinity for step lengths; ComputeStepLength reports failure when the smaller of
        /// its two step limits is not below this value.
        /// </summary>
        const System.Double bigbd = 1e20;

        /// <summary>
        /// Shared solver state. XJ is J, whose first q columns span the active normals; R is the
        /// q×q upper-triangular factor. np is the normal of the constraint being added, d = Jᵀnp, z
        /// is the primal step direction and vr the multiplier step. Constraint ids in a and iai are
        /// 1-based, and equalities are stored as -1. u and a keep a spare slot at index q for the
        /// pending constraint. It is a struct, so every helper takes it by ref; passing it by value
        /// would lose updates to q, f, t, l and p.
        /// </summary>
        private struct QPState
        {
            public double[] x;
            public int n;
            public double[] u;
            public int mi;
            public int me;
            public int[] a;
            public double[] z;
            public double[] d;
            public double[] np;
            public double[][] XJ;
            public double[][] R;
            public double[] s;
            public double[] vr;
            public int[] iai;
            public double[] g0;
            public double[] ci0;
            public double[] ce0;
            public double[][] G;
            public double[][] CI;
            public double[][] CE;
            public int q;
            public double rnorm;
            public double f;
            public double t2;
            public int l;
            public int p;
            public double t;
        }

        /// <summary>
        /// Column count of a jagged matrix, taken as the shortest row so that every column index is
        /// valid in every row; null or empty gives 0, and row lengths 3 and 2 give 2.
        /// </summary>
        private static int MatrixDim2(double[][] M)
        {
            var res = ((M != null) ? M.Length : 0) == 0 ? 0 : ((M[0] != null) ? M[0].Length : 0);
            for (int i = 1; i <= ((M != null) ? M.Length : 0) - 1; i++)
              res = Math.Min(res, (M[i] != null) ? M[i].Length : 0);
            return res;
        }

        /// <summary>
        /// Forward substitution with the transposed upper factor: it solves Uᵀy = b using only
        /// entries on and above the diagonal of A. It also returns the squared norm of y in yl.
        /// </summary>
        private static void LeftEl(double[][] A, double[] b, double[] y, out double yl)
        {
            yl = 0.0;
            for (int i = 0; i <= ((A != null) ? A.Length : 0) - 1; i++)
            {
              var S = b[i];
              for (int j = 0; j <= i - 1; j++)
                S = S - A[j][i]*y[j];
              S = S/A[i][i];
              y[i] = S;
              yl = yl + S*S;
            }
        }

        /// <summary>
        /// Builds an m×n jagged matrix of zeros with independent rows.
        /// </summary>
        public static double[][] QPMatrix(int m, int n)
        {
            var res = new double[m][];
            for (int i = 0; i <= ((res != null) ? res.Length : 0) - 1; i++)
              res[i] = Utils.NewFltArray(n, 0.0);
            return res;
        }

        public static void ZeroMatrix(double[][] M)
        {
            for (int i = 0; i <= ((M != null) ? M.Length : 0) - 1; i++)
              for (int j = 0; j <= ((M[i] != null) ? M[i].Length : 0) - 1; j++)
                M[i][j] = 0.0;
        }

        /// <summary>
        /// Dot product over the shorter of the two vectors; a null vector counts as empty and gives
        /// 0.
        /// </summary>
        public static double SProd(double[] a, double[] b)
        {
            double res = 0;
            double lenA = ((a != null) ? a.Length : 0);
            double lenB = ((b != null) ? b.Length : 0);
            for (int i = 0; i <= System.Math.Min(lenA - 1, lenB - 1); i++)
              res = res + a[i]*b[i];
            return res;
        }

        /// <summary>
        /// Returns √(a²+b²) without squaring the larger magnitude, which avoids overflow. For a=3
        /// and b=4: 4·√(1+0.75²) = 4·1.25 = 5. Two zeros give 0.
        /// </summary>
        public static double SSqr(double a, double b)
        {
            double A = Math.Abs(a);
            double B = Math.Abs(b);
            if (A > B)
              return A * Math.Sqrt(1 + B / A * (B / A));
            else if (B > A)
              return B * Math.Sqrt(1 + A / B * (A / B));
            else
              return A * Math.Sqrt(2);
        }

        /// <summary>
        /// In-place Cholesky factorization A = UᵀU. It reads the diagonal and the lower triangle of
        /// the input and writes U into the diagonal and upper triangle, leaving the lower triangle
        /// untouched. A pivot ≤ 0 raises SQPMatrixPos.
        /// </summary>
        public static void Chol(double[][] A)
        {
            for (int k = 0; k <= ((A != null) ? A.Length : 0) - 1; k++)
            {
              var Akk = A[k][k];
              for (int i = 0; i <= k - 1; i++)
                Akk = Akk - A[i][k]*A[i][k];
              if (Akk <= 0)
                throw new EQPError(SQPMatrixPos);
              Akk = Math.Sqrt(Akk);
              A[k][k] = Akk;
              Akk = 1/Akk;
              for (int j = k + 1; j <= ((A != null) ? A.Length : 0) - 1; j++)
              {
                var S = 0.0;
                for (int i = 0; i <= k - 1; i++)
                  S = S + A[i][k]*A[i][j];
                S = (A[j][k] - S)*Akk;
                A[k][j] = S;
              }
            }
        }

        /// <summary>
        /// Solves UᵀU·x = b using the upper factor written by Chol: it first solves forward for Uᵀd
        /// = b into scratch storage, then back-substitutes U x = d.
        /// </summary>
        public static void CholSolve(double[][] A, double[] b, double[] x)
        {
            var d = Utils.NewFltArray((A != null) ? A.Length : 0, 0.0);
            for (int i = 0; i <= ((A != null) ? A.Length : 0) - 1; i++)
            {
              var S = 0.0;
              for (int k = 0; k <= i - 1; k++)
                S = S + A[k][i]*d[k];
              d[i] = (b[i] - S)/A[i][i];
            }
            for (int i = ((A != null) ? A.Length : 0) - 1; i >= 0; i--)
            {
              var S = 0.0;
              for (int k = i + 1; k <= ((A != null) ? A.Length : 0) - 1; k++)
                S = S + A[i][k]*x[k];
              x[i] = (d[i] - S)/A[i][i];
            }
        }

        /// <summary>
        /// Static, so one QPDebug value is shared by every caller in the process.
        /// </summary>
        private static QPDebug fQPDebug = null;

        public static QPDebug QPDebug
        {
            get
            {
              return fQPDebug;
            }
            set
            {
              fQPDebug = value;
            }
        }

        /// <summary>
        /// Sizes u and a to mi+me because the active set can hold every equality plus inequalities.
        /// All arrays start zeroed, which InitializeInverse relies on for d.
        /// </summary>
        private static void AllocateWorkspace(ref QPState a)
        {
            a.x = Utils.NewFltArray(a.n, 0.0);
            a.u = Utils.NewFltArray(a.mi + a.me, 0.0);
            a.a = Utils.NewIntArray(a.mi + a.me, 0);
            a.z = Utils.NewFltArray(a.n, 0.0);
            a.d = Utils.NewFltArray(a.n, 0.0);
            a.np = Utils.NewFltArray(a.n, 0.0);
            a.XJ = QPMatrix(a.n, a.n);
            a.R = QPMatrix(a.n, a.n);
            a.z = Utils.NewFltArray(a.n, 0.0);
            a.s = Utils.NewFltArray(a.mi, 0.0);
            a.vr = Utils.NewFltArray(a.mi + a.me, 0.0);
            a.iai = Utils.NewIntArray(a.mi + a.me, 0);
            // iai[i] = i+1 marks inequality i+1 as available for selection; 0 marks it active.
            // Entries from mi onward stay 0.
            for (int i = 0; i <= a.mi - 1; i++)
              a.iai[i] = i + 1;
        }

        /// <summary>
        /// Problem sizes come from the lengths of the constant vectors, and the matrices are
        /// validated against them: G must be n×n, and CI and CE must have n rows with one column
        /// per constraint.
        /// </summary>
        private static void InitializeProblem(ref QPState a)
        {
            a.n = (a.g0 != null) ? a.g0.Length : 0;
            a.mi = (a.ci0 != null) ? a.ci0.Length : 0;
            a.me = (a.ce0 != null) ? a.ce0.Length : 0;
            if (a.n == 0)
              throw new EQPError(SQPZero);
            ValidateMatrix(a.G, a.n, a.n, "G");
            ValidateMatrix(a.CI, a.n, a.mi, "CI");
            ValidateMatrix(a.CE, a.n, a.me, "CE");
            a.q = 0;
            AllocateWorkspace(ref a);
        }

        /// <summary>
        /// Computes d = Jᵀ·np. The step z = J₂·d₂ then uses only the columns q..n-1 of J, which are
        /// orthogonal to the active normals. Adding this step keeps active constraints unchanged.
        /// </summary>
        private static void ComputeDirections(ref QPState a)
        {
            for (int i = 0; i <= a.n - 1; i++)
            {
              var S = 0.0;
              for (int j = 0; j <= a.n - 1; j++)
                S = S + a.XJ[j][i]*a.np[j];
              a.d[i] = S;
            }
            for (int i = 0; i <= a.n - 1; i++)
            {
              a.z[i] = 0;
              for (int j = a.q; j <= a.n - 1; j++)
                a.z[i] = a.z[i] + a.XJ[i][j]*a.d[j];
            }
        }

        /// <summary>
        /// Back-substitution R·vr = d₁ over the first q entries. It gives how much each active
        /// multiplier changes per unit step.
        /// </summary>
        private static void ComputeMultiplierStep(ref QPState a)
        {
            for (int i = a.q - 1; i >= 0; i--)
            {
              var sum = 0.0;
              for (int j = i + 1; j <= a.q - 1; j++)
                sum = sum + a.R[i][j]*a.vr[j];
              a.vr[i] = (a.d[i] - sum)/a.R[i][i];
            }
        }

        /// <summary>
        /// Zeroes d[q+1..n-1] from the bottom up with 2×2 reflections on adjacent entries, applying
        /// each one to the matching columns of J. Afterwards the first q+1 entries of d form the
        /// new column of R. The sign is chosen so that y ≥ 0, which keeps h = s/(1+y) finite.
        /// </summary>
        private static void AddActiveConstraint(ref QPState a)
        {
            double a1;
            double b;
            double c;
            double s;
            double y;
            double temp;
            for (int j = a.n - 1; j >= a.q + 1; j += -1)
            {
              a1 = a.d[j - 1];
              b = a.d[j];
              c = SSqr(a1, b);
              if (c != 0)
              {
                a.d[j] = 0;
                s = b/c;
                y = a1/c;
                if (y < 0)
                {
                  y = -y;
                  s = -s;
                  a.d[j - 1] = -c;
                }
                else
                  a.d[j - 1] = c;
                var h = s/(1 + y);
                for (int i = 0; i <= a.n - 1; i++)
                {
                  temp = a.XJ[i][j - 1];
                  var y1 = a.XJ[i][j];
                  a.XJ[i][j - 1] = temp*y + y1*s;
                  a.XJ[i][j] = h*(temp + a.XJ[i][j - 1]) - y1;
                }
              }
            }
            // The new constraint occupies column q-1 of R after the increment.
            a.q = a.q + 1;
            for (int i = 0; i <= a.q - 1; i++)
              a.R[i][a.q - 1] = a.d[i];
            a1 = a.d[a.q - 1];
            // A diagonal entry that is tiny relative to the largest one seen means the new normal
            // is nearly a combination of the active ones.
            if (Math.Abs(a1) <= Utils.Epsilon(ref a.rnorm)*a.rnorm)
              throw new EQPError(SQPDegen);
            b = a.d[a.q - 1];
            a1 = Math.Abs(b);
            a.rnorm = Math.Max(a.rnorm, a1);
        }

        /// <summary>
        /// Removes constraint l from the active set, searching only from index me, so equalities
        /// are never removed. Entries after it shift left. The pending entry in slot q moves down
        /// with them, because callers keep the candidate constraint just past the active ones.
        /// </summary>
        private static void DeleteActiveConstraint(ref QPState a, int l)
        {
            double c;
            double s;
            int j = 0;
            for (int i = a.me; i <= a.q - 1; i++)
              if (a.a[i] == l)
              {
                j = i;
                break;
              }
            for (int i = j; i <= a.q - 2; i++)
            {
              a.a[i] = a.a[i + 1];
              a.u[i] = a.u[i + 1];
              for (int k = 0; k <= a.n - 1; k++)
                a.R[k][i] = a.R[k][i + 1];
            }
            // Carries the pending candidate (a[q], u[q]) down to the new end of the active list.
            a.a[a.q - 1] = a.a[a.q];
            a.u[a.q - 1] = a.u[a.q];
            a.a[a.q] = 0;
            a.u[a.q] = 0;
            for (int i = 0; i <= a.q - 1; i++)
              a.R[i][a.q - 1] = 0;
            a.q = a.q - 1;
            // Removing a column leaves R upper Hessenberg from column j. Each rotation zeroes
            // R[i+1][i] and is applied to the later columns of R and to columns i and i+1 of J, so
            // that J and R stay consistent.
            if (a.q != 0)
              for (int i = j; i <= a.q - 1; i++)
              {
                var x = a.R[i][i];
                var y = a.R[i + 1][i];
                c = SSqr(x, y);
                if (c != 0)
                {
                  s = x/c;
                  var t = y/c;
                  a.R[i + 1][i] = 0;
                  double z;
                  if (s < 0)
                  {
                    a.R[i][i] = -c;
                    s = -s;
                    t = -t;
                  }
                  else
                    a.R[i][i] = c;
                  z = t/(1 + s);
                  for (int k = i + 1; k <= a.q - 1; k++)
                  {
                    var v = a.R[i][k];
                    var w = a.R[i + 1][k];
                    a.R[i][k] = v*s + w*t;
                    a.R[i + 1][k] = z*(v + a.R[i][k]) - w;
                  }
                  for (int k = 0; k <= a.n - 1; k++)
                  {
                    var v = a.XJ[k][i];
                    var w = a.XJ[k][i + 1];
                    a.XJ[k][i] = v*s + w*t;
                    a.XJ[k][i + 1] = z*(a.XJ[k][i] + v) - w;
                  }
                }
              }
        }

        /// <summary>
        /// Overwrites G with its Cholesky factor; the caller's matrix is changed. x = -G⁻¹g0, and f
        /// = 0.5·g0ᵀx is the objective there.
        /// </summary>
        private static void UnconstrainedMinimum(ref QPState a)
        {
            Chol(a.G);
            CholSolve(a.G, a.g0, a.x);
            for (int i = 0; i <= a.n - 1; i++)
              a.x[i] = -a.x[i];
            a.f = 0.5*SProd(a.g0, a.x);
        }

        /// <summary>
        /// Fills J = U⁻¹ by solving Uᵀz = eᵢ for each unit vector, so that JJᵀ = G⁻¹. sum collects
        /// trace(J). The result is the violation tolerance, which is 0 when there are no
        /// inequalities.
        /// </summary>
        private static double InitializeInverse(ref QPState a)
        {
            double sl = 0.0;
            var sum = 0.0;
            // G holds its upper Cholesky factor U by now; trace(G) = trace(U^T U) is the sum of
            // the squares of U's entries.
            for (int i = 0; i <= a.n - 1; i++)
              for (int k = 0; k <= i; k++)
                sl = sl + a.G[k][i]*a.G[k][i];
            sum = 0;
            a.rnorm = 1;
            for (int i = 0; i <= a.n - 1; i++)
            {
              // Clearing the previous 1 keeps d a unit vector; this works only because d starts
              // zeroed.
              if (i > 0)
                a.d[i - 1] = 0;
              a.d[i] = 1;
              double yl;
              LeftEl(a.G, a.d, a.z, out yl);
              for (int k = 0; k <= a.n - 1; k++)
                a.XJ[i][k] = a.z[k];
              sum = sum + a.z[i];
            }
            return a.mi*Utils.Epsilon(ref sl)*sl*sum*100;
        }

        /// <summary>
        /// Equalities are added unconditionally, using a full step that satisfies each one exactly.
        /// Their multipliers may take either sign, so no step limit applies. If z is zero the step
        /// is 0, and AddActiveConstraint then raises a degeneracy error for a dependent normal.
        /// </summary>
        private static void AddEqualityConstraints(ref QPState a)
        {
            for (int j = 0; j <= a.me - 1; j++)
            {
              for (int i = 0; i <= a.n - 1; i++)
                a.np[i] = a.CE[i][j];
              ComputeDirections(ref a);
              if (a.q != 0)
                ComputeMultiplierStep(ref a);
              var step = 0.0;
              if (SProd(a.z, a.z) != 0)
                step = (-SProd(a.np, a.x) - a.ce0[j])/SProd(a.z, a.np);
              for (int i = 0; i <= a.n - 1; i++)
                a.x[i] = a.x[i] + step*a.z[i];
              a.u[a.q] = step;
              for (int i = 0; i <= a.q - 1; i++)
                a.u[i] = a.u[i] - step*a.vr[i];
              a.f = a.f + step*step*0.5*SProd(a.z, a.np);
              // Slot j equals q here because each earlier equality raised q by one.
              a.a[j] = -1;
              AddActiveConstraint(ref a);
            }
        }

        /// <summary>
        /// Stores every inequality value CIᵀx + ci0 in s and returns the sum of the negative parts;
        /// s = {2, -0.5, -1} returns -1.5.
        /// </summary>
        private static double ComputeConstraintValues(ref QPState a)
        {
            double r = 0.0;
            for (int i = 0; i <= a.mi - 1; i++)
            {
              var sum = 0.0;
              for (int j = 0; j <= a.n - 1; j++)
                sum = sum + a.CI[j][i]*a.x[j];
              sum = sum + a.ci0[i];
              a.s[i] = sum;
              r = r + Math.Min(0, sum);
            }
            return r;
        }

        /// <summary>
        /// Picks the most negative s among inequalities whose iai entry is not zero, and writes its
        /// 1-based id to p. It returns false if none is negative. Otherwise it loads the
        /// constraint's normal into np and places the constraint in slot q with multiplier 0.
        /// </summary>
        private static bool SelectViolatedConstraint(ref QPState a, ref int p)
        {
            // Marks every currently active inequality as unavailable before the scan.
            for (int i = a.me; i <= a.q - 1; i++)
              a.iai[a.a[i] - 1] = 0;
            var vio = 0.0;
            p = 0;
            for (int i = 0; i <= a.mi - 1; i++)
            {
              if (a.s[i] < vio)
                if (a.iai[i] != 0)
                {
                  vio = a.s[i];
                  p = i + 1;
                }
            }
            if (vio >= 0)
              return false;
            else
            {
              for (int i = 0; i <= a.n - 1; i++)
                a.np[i] = a.CI[i][p - 1];
              a.u[a.q] = 0;
              a.a[a.q] = p;
              return true;
            }
        }

        private static void ComputeStepDirection(ref QPState a)
        {
            ComputeDirections(ref a);
            if (a.q != 0)
              ComputeMultiplierStep(ref a);
        }

        /// <summary>
        /// t1 is the largest dual step before some active inequality's multiplier u − t·vr reaches
        /// zero; that constraint's id goes to l. t2 is the primal step that makes constraint p
        /// exactly satisfied, or infinite when z is zero. t = min(t1, t2).
        /// </summary>
        private static bool ComputeStepLength(ref QPState a, ref double t, ref double t1, ref double t2)
        {
            a.l = 0;
            t1 = bigbd;
            for (int i = a.me; i <= a.q - 1; i++)
              if (a.vr[i] > 0)
                if (a.u[i]/a.vr[i] < t1)
                {
                  t1 = a.u[i]/a.vr[i];
                  a.l = a.a[i];
                }
            t2 = SProd(a.z, a.z) == 0 ? bigbd : -a.s[a.p - 1]/SProd(a.z, a.np);
            t = Math.Min(t1, t2);
            // When no finite step exists, DualOpt returns with the current state.
            return t < bigbd;
        }

        /// <summary>
        /// Full or partial primal-and-dual step of length t along z and vr.
        /// </summary>
        private static void TakeStep(ref QPState a)
        {
            for (int i = 0; i <= a.n - 1; i++)
              a.x[i] = a.x[i] + a.t*a.z[i];
            a.f = a.f + a.t*SProd(a.z, a.np)*(0.5*a.t + a.u[a.q]);
            for (int i = 0; i <= a.q - 1; i++)
              a.u[i] = a.u[i] + a.t*(-a.vr[i]);
            a.u[a.q] = a.u[a.q] + a.t;
        }

        /// <summary>
        /// After a partial step, the blocking constraint l becomes available again and is removed.
        /// s[p-1] is then recomputed at the moved x for the next length test.
        /// </summary>
        private static void DropBlockingConstraint(ref QPState a)
        {
            a.iai[a.l - 1] = a.l;
            DeleteActiveConstraint(ref a, a.l);
            double sum = 0;
            for (int i = 0; i <= a.n - 1; i++)
              sum = sum + a.CI[i][a.p - 1]*a.x[i];
            a.s[a.p - 1] = sum + a.ci0[a.p - 1];
        }

        /// <summary>
        /// With z zero only multipliers move; x and f stay the same, and the blocking constraint l
        /// is dropped.
        /// </summary>
        private static void TakeDualStep(ref QPState a)
        {
            for (int i = 0; i <= a.q - 1; i++)
              a.u[i] = a.u[i] + a.t*(-a.vr[i]);
            a.u[a.q] = a.u[a.q] + a.t;
            a.iai[a.l - 1] = a.l;
            DeleteActiveConstraint(ref a, a.l);
        }

        /// <summary>
        /// d still holds Jᵀ·np for constraint p from the last ComputeStepDirection, which
        /// AddActiveConstraint needs.
        /// </summary>
        private static void ActivateViolatedConstraint(ref QPState a)
        {
            AddActiveConstraint(ref a);
            a.iai[a.p - 1] = 0;
        }

        /// <summary>
        /// On return, x is the solution, f its objective value, and q the number of active
        /// constraints. a[0..q-1] lists their ids (-1 for equalities) and u their multipliers. G is
        /// overwritten with its Cholesky factor.
        /// </summary>
        public static void DualOpt(double[][] G, double[][] CI, double[][] CE, double[] g0, double[] ci0, double[] ce0, out double f, out double[] x, out double[] u, out int[] a, out int q)
        {
            double t1, tolerance, violation;
            x = null;
            u = null;
            a = null;
            q = 0;
            f = 0.0;
            QPState state = new QPState();
            state.x = x;
            state.u = u;
            state.a = a;
            state.g0 = g0;
            state.ci0 = ci0;
            state.ce0 = ce0;
            state.G = G;
            state.CI = CI;
            state.CE = CE;
            state.q = q;
            state.f = f;
            try
            {
              t1 = 0;
              InitializeProblem(ref state);
              UnconstrainedMinimum(ref state);
              tolerance = InitializeInverse(ref state);
              AddEqualityConstraints(ref state);
              while (true)
              {
                violation = ComputeConstraintValues(ref state);
                // Stops once the total violation is within tolerance or no eligible violated
                // inequality remains. Because of short-circuiting, selection runs only while
                // violation exceeds tolerance.
                if (!(Math.Abs(violation) > tolerance) || !SelectViolatedConstraint(ref state, ref state.p))
                  return;
                do
                {
                  ComputeStepDirection(ref state);
                  // ref state.t and ref state.t2 alias fields of state, so ComputeStepLength
                  // writes them straight into the shared state.
                  if (!ComputeStepLength(ref state, ref state.t, ref t1, ref state.t2))
                    return;
                  else if (state.t2 >= bigbd)
                    TakeDualStep(ref state);
                  else
                  {
                    TakeStep(ref state);
                    // t < t2 means an active inequality blocked the step before p became
                    // satisfied.
                    if (state.t != state.t2)
                      DropBlockingConstraint(ref state);
                  }
                }
                while (state.t != state.t2);
                // A full step (t == t2) has made p hold with equality, so it joins the active set.
                ActivateViolatedConstraint(ref state);
              }
            }
            finally
            {
              // Runs even when EQPError is thrown, so the outputs then reflect partial state, and
              // x, u and a stay null if allocation never happened.
              x = state.x;
              u = state.u;
              a = state.a;
              q = state.q;
              f = state.f;
            }
        }
    }
}
