namespace GroupOffice.Service
{
    /// <summary>
    /// PipeServer 가 받은 메시지
    /// </summary>
    public delegate void DelegateMessage(string message);
}
