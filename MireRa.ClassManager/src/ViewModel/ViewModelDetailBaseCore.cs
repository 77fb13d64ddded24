namespace MireRa.ClassManager.ViewModel
{
    /// <summary>
    /// Base of the edit view models of one model: BeginEdit keeps a copy, CancelEdit puts the
    /// copied values back, EndEdit keeps the changes.
    /// </summary>
    public abstract class ViewModelDetailBaseCore<TViewModel, TModel> : ViewModelBaseCore<TViewModel>
        where TModel : class
    {
        private TModel model;
        private TModel originalModel;

        public TModel Model
        {
            get { return model; }
            set
            {
                model = value;
                RaisePropertyChanged("Model");
            }
        }

        public void BeginEdit()
        {
            originalModel = CloneModel(Model);
        }

        public void EndEdit()
        {
            originalModel = null;
        }

        /// <summary>
        /// Without a BeginEdit before it, there is nothing to put back.
        /// </summary>
        public void CancelEdit()
        {
            if (originalModel != null)
            {
                CopyModelValue(originalModel, Model);
                originalModel = null;
            }
        }

        protected abstract TModel CloneModel(TModel source);

        protected abstract void CopyModelValue(TModel source, TModel copy);
    }
}
