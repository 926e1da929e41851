namespace TypedSignalR.Client
{
    /// <summary>
    /// Marks a generated hub invoker.
    /// </summary>
    internal interface IHubInvoker
    {
    }

    /// <summary>
    /// The non-generic base of IHubInvokerFactory&lt;T&gt;, so that factories of any hub type share one table.
    /// </summary>
    internal interface IHubInvokerFactory
    {
    }

    /// <summary>
    /// The non-generic base of IReceiverBinder&lt;T&gt;, so that binders of any receiver type share one table.
    /// </summary>
    internal interface IReceiverBinder
    {
    }
}
