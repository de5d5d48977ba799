/*
 * Holds four defender cost coefficients; cost_coefs starts as an instance, so it is not null
 * unless it is replaced.
 */
namespace Data.Settings
{
    public class DefendersSettings
    {
        public CostCoefs cost_coefs = new CostCoefs();
        
        public class CostCoefs
        {
            public float def_cost_c1;
            public int def_cost_c2;
            public float def_cost_c3;
            public int def_cost_c4;
        }
    }
}
