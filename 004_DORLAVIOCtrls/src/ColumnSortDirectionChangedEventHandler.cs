/*
 * Declares the handler signature for column sort direction change events.
 */
namespace DORLAVIO.Ctrls
{
    public delegate void ColumnSortDirectionChangedEventHandler(object sender, ColumnSortDirectionChangedEventArgs e);
}
