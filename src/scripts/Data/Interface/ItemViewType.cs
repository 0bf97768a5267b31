/// <summary>
/// Three item view styles: chart, simple and page.
/// </summary>
public enum ItemViewType
{
  CHART,
  SIMPLE,
  PAGE
}
