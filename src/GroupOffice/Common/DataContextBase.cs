using System.ComponentModel;

namespace GroupOffice.Common
{
    /// <summary>
    /// 화면 바인딩용 DataContext 공통
    /// </summary>
    public class DataContextBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 값이 같아도 바인딩을 다시 읽게 한다
        /// </summary>
        public void InvalidateProperty(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
