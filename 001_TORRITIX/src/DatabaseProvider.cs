namespace TORRITIX
{
    /// <summary>
    /// Base class dla klasa zawierających definicje dostępu do stru"ktury bazy danych i obiektów bazy danych
    /// Każda klas, która zawiera definicje struktury bazy danych powinna być klasą pochodną <b>DatabaseProvider</b>
    /// Definicje i ścieżki dostępu, wszelakie obiekty bazy danych są określone w tej klasie 
    /// ponieważ każdy string połączenia, każdy klas tabel itp. wykorzystuje provider do pełnej identyfikacji
    /// 
    /// Druga stroan providera:
    /// 	- tworzenie bazy danych
    /// 	- sprawdzenie istnienia bazy danych
    /// 	- sprawdzenie czy istnieją tabele		
    /// </summary>
    public class DatabaseProvider
    {
        private string dataDirectory;
        private string serverName;
        private int serverPort;
        private string databaseName;
        private string userName;
        /// <summary>
        /// Kept as plain text in memory.
        /// </summary>
        private string password;
        private string message;

        /// <summary>
        /// Ścieżka do katalogu danych dla providera bazy SQLLite
        /// w przypadku innych ta wariabla nie będzie używana
        /// </summary>
        public string DataDirectory
        {
            get { return dataDirectory; }
            set { dataDirectory = value; }
        }
        /// <summary>
        /// Nazwa serwera provider jest dla bazy danych serwerowej
        /// ale również providery baz w plikach używają tej wariabli 
        /// </summary>
        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }
        /// <summary>
        /// Port serwera, do którego będzie zgłaszał się provider w przypadku korzystania z bazy serwera
        /// </summary>
        public int ServerPort
        {
            get { return serverPort; }
            set { serverPort = value; }
        }
        /// <summary>
        /// Nazwa bazy danych, utrzymywana przez providera
        /// </summary>
        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }
        /// <summary>
        /// Użytkiwnik bazy danych
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        /// <summary>
        /// Hasło użytkownika do zalogowania danych
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        /// <summary>
        /// Komunikat błędu po wykonaniu którejś z metod providera
        /// </summary>
        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        /// <summary>
        /// Zwróci string połączenia dla określonego zestawu danych
        /// </summary>
        /// <param name="datasetname"></param>
        /// <returns></returns>
        public virtual string ConnectionString(string datasetname)
        {
            return "";
        }
        /// <summary>
        /// Sprawdza czy istnieje bazda danych, jeżeli nie istnieje to tworzy
        /// </summary>
        /// <returns></returns>
        public virtual bool DbCreate()
        {
            return false;
        }
        /// <summary>
        /// Sprawdza istnienie db danych
        /// </summary>
        /// <returns></returns>
        public virtual bool DbCheckExist()
        {
            return false;
        }
        /// <summary>
        /// Sprawdza istnienie tabeli
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public virtual bool TableCheckExist(string tablename)
        {
            return false;
        }
        /// <summary>
        /// Klas bazy danych
        /// </summary>
        public DatabaseProvider()
        {
        }
    }
}
