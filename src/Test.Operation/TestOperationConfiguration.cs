namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// What the test operation offers on an instrument model.
    /// </summary>
    public interface ITestOperationConfiguration
    {
        /// <summary>
        /// Whether the model works with a switching matrix.
        /// </summary>
        bool MatrixSupported { get; }
    }

    /// <summary>
    /// Test operation on the first of the two B15xx models.
    /// </summary>
    public class AgB1500ATestOperationConfiguration : ITestOperationConfiguration
    {
        /// <see cref="ITestOperationConfiguration.MatrixSupported"/>
        public bool MatrixSupported
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Test operation on the second of the two B15xx models.
    /// </summary>
    public class AgB1505ATestOperationConfiguration : ITestOperationConfiguration
    {
        /// <see cref="ITestOperationConfiguration.MatrixSupported"/>
        public bool MatrixSupported
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Test operation on the 415x models.
    /// </summary>
    public class Ag415xTestOperationConfiguration : ITestOperationConfiguration
    {
        /// <see cref="ITestOperationConfiguration.MatrixSupported"/>
        public bool MatrixSupported
        {
            get { return false; }
        }
    }
}
