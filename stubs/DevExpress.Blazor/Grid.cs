// Stand-in for DevExpress.Blazor (not served here): data grid, tree view and upload as a paged
// table, a nested list and a file input that posts the file.
using System.Collections;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    /// <summary>What a column registers with.</summary>
    public interface IDataGridColumnOwner
    {
        void Add(DxDataGridColumn column);

        void Remove(DxDataGridColumn column);
    }

    public class DxDataGrid<T> : DxComponent, IDataGridLayout, IDataGridColumnOwner
    {
        internal readonly List<DxDataGridColumn> ColumnList = new();

        [Parameter] public IEnumerable<T> Data { get; set; }
        [Parameter] public int PageSize { get; set; } = 10;
        [Parameter] public RenderFragment Columns { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public Action<IDataGridLayout> LayoutChanged { get; set; }

        public int PageIndex { get; private set; }

        /// <summary>Draws the grid again from its data.</summary>
        public void Refresh() => InvokeAsync(StateHasChanged);

        void IDataGridColumnOwner.Add(DxDataGridColumn column)
        {
            ColumnList.Add(column);
            InvokeAsync(StateHasChanged);
        }

        void IDataGridColumnOwner.Remove(DxDataGridColumn column) => ColumnList.Remove(column);

        private IEnumerable<T> Sorted()
        {
            IEnumerable<T> rows = Data ?? Enumerable.Empty<T>();
            IOrderedEnumerable<T> ordered = null;
            foreach (var column in ColumnList.Where(c => c.SortOrder != DataGridColumnSortOrder.None).OrderBy(c => c.SortIndex))
            {
                Func<T, object> key = row => Field(row, column.Field);
                var descending = column.SortOrder == DataGridColumnSortOrder.Descending;
                ordered = ordered == null
                    ? descending ? rows.OrderByDescending(key) : rows.OrderBy(key)
                    : descending ? ordered.ThenByDescending(key) : ordered.ThenBy(key);
            }

            return ordered ?? rows;
        }

        private void GoTo(int pageIndex)
        {
            PageIndex = pageIndex;
            LayoutChanged?.Invoke(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var columns = ColumnList.Where(c => c.Visible).ToList();
            var rows = Sorted().ToList();
            var pageSize = PageSize > 0 ? PageSize : Math.Max(rows.Count, 1);
            var pageCount = (rows.Count + pageSize - 1) / pageSize;
            if (PageIndex >= pageCount) PageIndex = Math.Max(0, pageCount - 1);
            builder.OpenComponent<CascadingValue<IDataGridColumnOwner>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "IsFixed", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(4, Columns);
                content.AddContent(5, ChildContent);
            }));
            builder.CloseComponent();
            builder.OpenElement(6, "table");
            builder.AddAttribute(7, "class", Join("table table-sm table-striped", CssClass));
            builder.AddMultipleAttributes(8, Attributes);
            builder.OpenElement(9, "thead");
            builder.OpenElement(10, "tr");
            foreach (var column in columns)
            {
                builder.OpenElement(11, "th");
                builder.AddContent(12, column.Caption ?? column.Field);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(13, "tbody");
            foreach (var row in rows.Skip(PageIndex * pageSize).Take(pageSize))
            {
                builder.OpenElement(14, "tr");
                foreach (var column in columns)
                {
                    builder.OpenElement(15, "td");
                    if (column.DisplayTemplate != null) builder.AddContent(16, column.DisplayTemplate(row));
                    else builder.AddContent(17, Text(Field(row, column.Field)));
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            if (pageCount > 1)
            {
                builder.OpenComponent<DxPager>(18);
                builder.AddAttribute(19, nameof(DxPager.PageCount), pageCount);
                builder.AddAttribute(20, nameof(DxPager.ActivePageIndex), PageIndex);
                builder.AddAttribute(21, nameof(DxPager.ActivePageIndexChanged), EventCallback.Factory.Create<int>(this, GoTo));
                builder.CloseComponent();
            }
        }
    }

    /// <summary>A column of the grid that holds it: a field, its caption and how it is drawn and sorted.</summary>
    public class DxDataGridColumn : ComponentBase, IDisposable
    {
        [CascadingParameter] private IDataGridColumnOwner Grid { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public RenderFragment<object> DisplayTemplate { get; set; }
        [Parameter] public int SortIndex { get; set; } = -1;
        [Parameter] public DataGridColumnSortOrder SortOrder { get; set; }
        /// <summary>
        /// AllowFilter, AllowGroup and AllowSort are taken but never read here. Header cells are
        /// plain text, so the user cannot filter, group or sort rows. Rows are ordered only by the
        /// SortOrder and SortIndex parameters. In the DevExpress grid, these switches turn those
        /// column features on or off.
        /// </summary>
        [Parameter] public bool? AllowFilter { get; set; }
        [Parameter] public bool? AllowGroup { get; set; }
        [Parameter] public bool? AllowSort { get; set; }
        [Parameter] public bool Visible { get; set; } = true;

        protected override void OnInitialized() => Grid?.Add(this);

        public void Dispose() => Grid?.Remove(this);
    }
}

namespace DevExpress.Blazor
{
    /// <summary>A tree of items whose children and text come from the given expressions.</summary>
    public class DxTreeView : DxComponent
    {
        private readonly HashSet<object> _expanded = new();
        private Func<object, IEnumerable> _children;
        private Func<object, string> _text;
        private object _selected;

        [Parameter] public IEnumerable Data { get; set; }
        [Parameter] public Expression<Func<object, IEnumerable>> ChildrenExpression { get; set; }
        [Parameter] public Expression<Func<object, string>> TextExpression { get; set; }
        [Parameter] public Action<TreeViewNodeEventArgs> SelectionChanged { get; set; }
        [Parameter] public bool AllowSelectNodes { get; set; }
        [Parameter] public string CollapseButtonIconCssClass { get; set; }
        [Parameter] public string ExpandButtonIconCssClass { get; set; }

        protected override void OnParametersSet()
        {
            _children = ChildrenExpression?.Compile();
            _text = TextExpression?.Compile();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Join("tree-view", CssClass));
            builder.AddMultipleAttributes(2, Attributes);
            BuildNodes(builder, Data);
            builder.CloseElement();
        }

        private void BuildNodes(RenderTreeBuilder builder, IEnumerable items)
        {
            builder.OpenElement(10, "ul");
            builder.AddAttribute(11, "class", "list-unstyled pl-3");
            foreach (var item in items?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var children = _children?.Invoke(item)?.Cast<object>().ToList();
                var expanded = _expanded.Contains(item);
                var text = _text?.Invoke(item) ?? Text(item);
                builder.OpenElement(12, "li");
                if (children?.Count > 0)
                {
                    builder.OpenElement(13, "i");
                    builder.AddAttribute(14, "class", Join(expanded ? CollapseButtonIconCssClass : ExpandButtonIconCssClass, "mr-1"));
                    builder.AddAttribute(15, "style", "cursor: pointer");
                    builder.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, () =>
                    {
                        if (!_expanded.Remove(item)) _expanded.Add(item);
                    }));
                    builder.CloseElement();
                }

                builder.OpenElement(17, "span");
                builder.AddAttribute(18, "class", ReferenceEquals(item, _selected) ? "bg-primary text-white px-1" : "px-1");
                builder.AddAttribute(19, "style", "cursor: pointer");
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create(this, () =>
                {
                    if (!AllowSelectNodes) return;
                    _selected = item;
                    SelectionChanged?.Invoke(new TreeViewNodeEventArgs { NodeInfo = new TreeViewNodeInfo { DataItem = item, Text = text } });
                }));
                builder.AddContent(21, text);
                builder.CloseElement();
                if (expanded && children?.Count > 0) BuildNodes(builder, children);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }

    /// <summary>Posts the chosen file as multipart form data to the upload URL.</summary>
    public class DxUpload : DxComponent
    {
        private IBrowserFile _file;
        private string _message;

        [Inject] private NavigationManager NavigationManager { get; set; }
        [Parameter] public string UploadUrl { get; set; }
        [Parameter] public string Name { get; set; } = "file";
        [Parameter] public long MaxFileSize { get; set; } = 4_000_000;
        [Parameter] public List<string> AllowedFileExtensions { get; set; }
        /// <summary>
        /// AllowMultiFileUpload is ignored here: OnChangeAsync keeps only e.File, so one file is
        /// chosen and posted at a time. The DevExpress upload accepts several files when this is
        /// true.
        /// </summary>
        [Parameter] public bool AllowMultiFileUpload { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        /// <summary>
        /// These external drop zone and select button selectors are never read in this stub, so no
        /// outside element is wired up. DevExpress's upload attaches to the elements they match.
        /// </summary>
        [Parameter] public string ExternalDropZoneCssSelector { get; set; }
        [Parameter] public string ExternalDropZoneDragOverCssClass { get; set; }
        [Parameter] public string ExternalSelectButtonCssSelector { get; set; }
        [Parameter] public EventCallback<FileUploadStartEventArgs> FileUploadStart { get; set; }
        [Parameter] public EventCallback<FileUploadEventArgs> FileUploaded { get; set; }
        [Parameter] public EventCallback<IEnumerable<UploadFileInfo>> SelectedFilesChanged { get; set; }

        private static UploadFileInfo Info(IBrowserFile file) => new() { Name = file.Name, Size = file.Size, Type = file.ContentType };

        private async Task OnChangeAsync(InputFileChangeEventArgs e)
        {
            _file = e.File;
            _message = null;
            var extension = Path.GetExtension(_file.Name).ToLowerInvariant();
            if (AllowedFileExtensions?.Count > 0 && !AllowedFileExtensions.Contains(extension))
            {
                _message = $"Files of type {extension} are not allowed.";
                _file = null;
            }
            else if (_file.Size > MaxFileSize)
            {
                _message = "The file is too large.";
                _file = null;
            }

            await SelectedFilesChanged.InvokeAsync(_file == null ? Array.Empty<UploadFileInfo>() : new[] { Info(_file) });
        }

        private async Task UploadAsync()
        {
            if (_file == null) return;
            var start = new FileUploadStartEventArgs { FileInfo = Info(_file) };
            await FileUploadStart.InvokeAsync(start);
            // The file is posted by an HttpClient created inside the component, and a relative
            // UploadUrl is resolved against NavigationManager.BaseUri. In DevExpress's upload, the
            // browser sends the file itself.
            using var client = new HttpClient { BaseAddress = new Uri(NavigationManager.BaseUri) };
            using var request = new HttpRequestMessage(HttpMethod.Post, UploadUrl);
            foreach (var (name, value) in start.RequestHeaders)
                request.Headers.TryAddWithoutValidation(name, value);
            await using var stream = _file.OpenReadStream(MaxFileSize);
            using var content = new MultipartFormDataContent();
            var file = new StreamContent(stream);
            file.Headers.ContentType = new MediaTypeHeaderValue(string.IsNullOrEmpty(_file.ContentType) ? "application/octet-stream" : _file.ContentType);
            content.Add(file, Name, _file.Name);
            request.Content = content;
            using var response = await client.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {
                _message = null;
                await FileUploaded.InvokeAsync(new FileUploadEventArgs { FileInfo = start.FileInfo });
            }
            else
            {
                _message = $"The upload failed ({(int)response.StatusCode} {response.ReasonPhrase}).";
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", CssClass);
            builder.AddMultipleAttributes(2, Attributes);
            builder.OpenComponent<InputFile>(3);
            builder.AddAttribute(4, "class", "form-control-file");
            builder.AddAttribute(5, "accept", AllowedFileExtensions == null ? null : string.Join(",", AllowedFileExtensions));
            builder.AddAttribute(6, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnChangeAsync));
            builder.CloseComponent();
            if (Visible && _file != null)
            {
                builder.OpenElement(7, "button");
                builder.AddAttribute(8, "type", "button");
                builder.AddAttribute(9, "class", "btn btn-primary mt-2");
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create(this, UploadAsync));
                builder.AddContent(11, $"Upload {_file.Name}");
                builder.CloseElement();
            }

            if (_message != null)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "text-danger mt-2");
                builder.AddContent(14, _message);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
