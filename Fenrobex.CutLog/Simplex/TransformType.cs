namespace Fenrobex.CutLog.Simplex
{
    /// <summary>
    /// Direction of the optimisation in NewSimplexAlgorithm.Transform.
    /// </summary>
    public enum TransformType
    {
        Max,
        Min,
    }
}
