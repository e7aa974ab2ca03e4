// Stand-in for Xamarin.Auth (Account, AccountStore): the device's account store; accounts per service kept in $SELNONIX_DATA/accountstore.json as { service: [ { "Username": ..., "Properties": { key: value } } ] }.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public class AccountStore
    {
        private AccountStore()
        {
        }

        public static AccountStore Create() => new AccountStore();

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            return Carica().TryGetValue(serviceId, out List<Account> accounts) ? accounts : new List<Account>();
        }

        // An account with the same Username in that service is replaced.
        public void Save(Account account, string serviceId)
        {
            var archivio = Carica();
            if (!archivio.TryGetValue(serviceId, out List<Account> accounts))
            {
                accounts = archivio[serviceId] = new List<Account>();
            }
            accounts.RemoveAll(a => a.Username == account.Username);
            accounts.Add(new Account { Username = account.Username, Properties = new Dictionary<string, string>(account.Properties) });
            string file = Percorso();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            // Accounts are written as plain indented JSON, where the library's platform stores
            // keep them in the system's secure storage.
            File.WriteAllText(file, JsonConvert.SerializeObject(archivio, Formatting.Indented));
        }

        private static Dictionary<string, List<Account>> Carica()
        {
            string file = Percorso();
            if (!File.Exists(file))
            {
                return new Dictionary<string, List<Account>>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, List<Account>>>(File.ReadAllText(file)) ?? new Dictionary<string, List<Account>>();
        }

        private static string Percorso()
        {
            return DatiDispositivo.Percorso("accountstore.json");
        }
    }
}
