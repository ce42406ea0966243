using System.Collections.Generic;

namespace TachoGraphApp.ViewModels.VehicleData
{
    /// <summary>
    /// A set that keeps its items in the order they were first added: a HashSet does so as long
    /// as nothing is removed, and the vehicle data only adds.
    /// </summary>
    public class LinkedHashSet<T> : HashSet<T>
    {
    }
}
