# Local servers for the Library's FTP (L20) and mail (L21) tests, on 127.0.0.1 only.
# Debian: python3-pyftpdlib, python3-aiosmtpd.
#   python3 servers.py ftp PORT USER PASSWORD FOLDER
#   python3 servers.py smtp PORT USER PASSWORD MAILDIR CERT KEY
#     (STARTTLS with CERT/KEY, AUTH accepting only USER/PASSWORD, messages kept in MAILDIR/new)
import ssl, sys, threading

mode, port, user, password, folder = sys.argv[1:6]

if mode == "ftp":
    from pyftpdlib.authorizers import DummyAuthorizer
    from pyftpdlib.handlers import FTPHandler
    from pyftpdlib.servers import FTPServer

    class Handler(FTPHandler):
        # Mono's FtpWebRequest sends SIZE without switching to binary; pyftpdlib refuses
        # SIZE in ASCII mode, so answer it in either mode.
        def ftp_SIZE(self, path):
            kept, self._current_type = self._current_type, "i"
            try:
                return super().ftp_SIZE(path)
            finally:
                self._current_type = kept

    Handler.authorizer = DummyAuthorizer()
    Handler.authorizer.add_user(user, password, folder, perm="elradfmwMT")
    FTPServer(("127.0.0.1", int(port)), Handler).serve_forever()
else:
    from aiosmtpd.controller import Controller
    from aiosmtpd.handlers import Mailbox
    from aiosmtpd.smtp import AuthResult, LoginPassword

    tls = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
    tls.load_cert_chain(sys.argv[6], sys.argv[7])
    tls.set_ciphers("DEFAULT@SECLEVEL=0")  # Mono's TLS client offers only older signature algorithms

    def authenticate(server, session, envelope, mechanism, data):
        ok = isinstance(data, LoginPassword) and data.login.decode() == user and data.password.decode() == password
        return AuthResult(success=ok, handled=False)  # handled=False: the server answers 535 itself

    Controller(Mailbox(folder), hostname="127.0.0.1", port=int(port), tls_context=tls,
               authenticator=authenticate, auth_require_tls=True).start()
    threading.Event().wait()
