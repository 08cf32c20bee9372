namespace AllShareCore
{
    /// <summary>
    /// GUI 에러창에 보여주기 위한 용도의 클래스 입니다.
    /// </summary>
    public class ErrorResource
    {
        public string Title { get; set; }
        public string Comment { get; set; }

        public ErrorResource(string title, string comment)
        {
            Title = title;
            Comment = comment;
        }
    }
}
