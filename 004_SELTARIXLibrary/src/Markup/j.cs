namespace SELTARIX.Library.Markup
{
    /// <summary>
    /// Html attributes holding only a class: new j&lt;string&gt;("visible-xs") renders class="visible-xs".
    /// </summary>
    public class j<T>
    {
        public T @class { get; set; }

        public j(T @class)
        {
            this.@class = @class;
        }
    }
}
