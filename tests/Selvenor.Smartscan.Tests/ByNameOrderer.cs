using System.Collections.Generic;
using System.Linq;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Selvenor.Smartscan.Tests
{
    /// <summary>
    /// Runs the tests of a class in the order of their names, for steps that follow one another.
    /// </summary>
    public class ByNameOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases)
            where TTestCase : ITestCase => testCases.OrderBy(t => t.TestMethod.Method.Name);
    }
}
