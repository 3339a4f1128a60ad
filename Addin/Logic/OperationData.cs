/*
 * Holds the document content and the ribbon and task pane data for one operation behind
 * IOperationData; only the document content can be replaced, through SetDocumentContent.
 */
namespace Addin.Logic
{
	struct OperationData : IOperationData
	{
		IDocumentContent documentContent;
	    IPrirovanRibbonData ribbonData;
	    IPrirovanTaskpaneData taskpaneData;

		public OperationData(IDocumentContent content, IPrirovanRibbonData ribbonData, IPrirovanTaskpaneData taskpaneData)
		{
			this.documentContent = content;
		    this.ribbonData = ribbonData;
		    this.taskpaneData = taskpaneData;
		}

		public IDocumentContent DocumentContent
		{
			get { return documentContent; }
		}

		public IPrirovanRibbonData RibbonData
		{
            get { return ribbonData; }
        }
        
        /// <summary>
        /// Because this is a struct, only the instance this is called on changes; a copy made
        /// earlier keeps the old content.
        /// </summary>
        public void SetDocumentContent(IDocumentContent reopened)
        {
            documentContent = reopened;
        }

        public IPrirovanTaskpaneData TaskpaneData
        {
            get { return taskpaneData; }
        }
    }
}
